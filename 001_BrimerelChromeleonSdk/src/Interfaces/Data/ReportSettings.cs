using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Represents components of instrument method reports that can be ignored.
	/// </summary>
	public enum InstrumentMethodReportComponents
	{
		/// <summary>
		/// Removes overview part of the report.
		/// </summary>
		Overview = 1,

		/// <summary>
		/// Removes script part of the report.
		/// </summary>
		Script = 2,

		/// <summary>
		/// Remove data blocks that are unknown to hosting software.
		/// </summary>
		OtherDataBlocks = 4,

		/// <summary>
		/// Shortcut for all components (default).
		/// </summary>
		All = Overview | Script | OtherDataBlocks,
	}

	/// <summary>
	/// Provides settings for <see cref="Item.WriteTextReport(System.IO.Stream, TextReportSettings)"/>.
	/// </summary>
	public class InstrumentMethodTextReportSettings
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public InstrumentMethodTextReportSettings()
		{
			Components = InstrumentMethodReportComponents.All;
			// Set through the property, so the default goes through the same non-negative check.
			TimeColumnWidth = 12;
			ScriptCommentPrefix = "Comment: ";
			// Equals All (1 | 2 | 4 = 7), so every component is included by default.
			Components = InstrumentMethodReportComponents.Overview | InstrumentMethodReportComponents.Script | InstrumentMethodReportComponents.OtherDataBlocks;
		}

		/// <summary>
		/// Gets or sets components to include, <see cref="InstrumentMethodReportComponents"/>.
		/// </summary>
		public InstrumentMethodReportComponents Components { get; set; }

		private int m_TimeColumnWidth;

		/// <summary>
		/// Gets or sets the width of the time column.
		/// </summary>
		/// <remarks>
		/// The default value is 12. The minimum value is 0.
		/// </remarks>
		/// <exception cref="System.ArgumentException">Value is less than zero.</exception>
		public int TimeColumnWidth
		{
			get
			{
				return m_TimeColumnWidth;
			}
			set
			{
				// Zero is allowed; a negative width throws and the previous width is kept.
				if (value < 0)
				{
					throw new ArgumentException("TimeColumnWidth must be equal or greater than zero.");
				}

				m_TimeColumnWidth = value;
			}
		}

		private string m_CommentPrefix;

		/// <summary>
		/// Gets or sets a scripts comment prefix. Default is "Comment:".
		/// </summary>
		/// <remarks>
		/// A script comment starts with a number sign (#). This prefix will be used to prefix context comments that appear at each comment line
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">Value is null.</exception>
		public string ScriptCommentPrefix
		{
			get
			{
				return m_CommentPrefix;
			}
			set
			{
				// An empty prefix is accepted; only null is rejected, and ArgumentNullException
				// carries no parameter name here.
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				m_CommentPrefix = value;
			}
		}

		/// <summary>
		/// Gets the host's instrument method report settings with these values.
		/// </summary>
		internal Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod.InstrumentMethodReportSettings Adaptee
		{
			get
			{
				return new Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod.InstrumentMethodReportSettings
				{
					Components = (Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod.InstrumentMethodReportComponents)Components,
					TimeColumnWidth = TimeColumnWidth,
					ScriptCommentPrefix = ScriptCommentPrefix,
				};
			}
		}
	}
}
