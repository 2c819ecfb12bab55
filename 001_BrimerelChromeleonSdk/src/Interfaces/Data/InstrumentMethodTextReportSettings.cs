using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Represents the settings for a instrument method text report.
	/// </summary>
	public class InstrumentMethodTextReportSettings
	{
		private int m_TimeColumnWidth;
		private InstrumentMethodReportComponents m_Components;
		private string m_CommentPrefix;

		/// <summary>
		/// Initializes a new instance of the <see cref="InstrumentMethodTextReportSettings"/> class.
		/// </summary>
		public InstrumentMethodTextReportSettings()
		{
			// This first assignment is overwritten three lines below, so the default is Overview,
			// Script and OtherDataBlocks, not All.
			Components = InstrumentMethodReportComponents.All;
			// Default width of 12 characters; zero is allowed, negatives throw.
			TimeColumnWidth = 12;
			ScriptCommentPrefix = "Comment: ";
			Components = InstrumentMethodReportComponents.Overview | InstrumentMethodReportComponents.Script |
						 InstrumentMethodReportComponents.OtherDataBlocks;
		}

		/// <summary>
		/// Gets or sets the components of an instrument method, which are part of the report.
		/// </summary>
		public InstrumentMethodReportComponents Components
		{
			get { return m_Components; }
			set { m_Components = value; }
		}

		/// <summary>
		/// Gets or sets the width of time column in a report of an instrument method script.
		/// </summary>
		public int TimeColumnWidth
		{
			get { return m_TimeColumnWidth; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("TimeColumnWidth must be equal or greater than zero.");
				}
				m_TimeColumnWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the prefix string for comments in the report of an instrument method script.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">value is a null reference.</exception>
		public string ScriptCommentPrefix
		{
			get { return m_CommentPrefix; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				m_CommentPrefix = value;
			}
		}
	}
}
