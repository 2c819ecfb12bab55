using System;
using log4net;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Provides settings for <see cref="Item.WriteTextReport(System.IO.Stream, TextReportSettings)"/>.
	/// </summary>
	public class TextReportSettings
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        public TextReportSettings()
        {
            // The defaults go through the property setters, so they face the same checks as later
            // assignments.
            SectionPrefix = "---- ";
            SectionSuffix = " ----";
            IndentOffset = 2;
            Localize = true;
            NameValueSeparator = ": ";
        }

	    private string m_SectionPrefix;

		/// <summary>
		/// Gets or sets the section prefix to use. Default is "---- ".
		/// </summary>
		/// <exception cref="System.ArgumentException">Value is null.</exception>
		public string SectionPrefix
		{
			get
			{
				return m_SectionPrefix;
			}
			set
			{
				if (value == null)
				{
					// ArgumentNullException derives from ArgumentException, which matches the
					// documented exception; an empty string is allowed.
					throw new ArgumentNullException();
				}

				m_SectionPrefix = value;
			}
		}

		private string m_SectionSuffix;

		/// <summary>
		/// Gets or sets the section suffix to use. Default is " ----".
		/// </summary>
		/// <exception cref="System.ArgumentException">Value is null.</exception>
		public string SectionSuffix
		{
			get
			{
				return m_SectionSuffix;
			}
			set
			{
				if (value == null)
				{
					// Same rule as SectionPrefix: null is rejected and empty is accepted.
					throw new ArgumentNullException();
				}

				m_SectionSuffix = value;
			}
		}

		private bool m_Localized;

		/// <summary>
		/// Gets or sets whether to generate a localized report. Default is true.
		/// </summary>
		public bool Localize
		{
			get
			{
				return m_Localized;
			}
			set
			{
				m_Localized = value;
			}
		}

		private int m_IndentOffset;

		/// <summary>
		/// Gets or sets how much characters to indent each level with. Default is 2.
		/// </summary>
		/// <exception cref="System.ArgumentException">Value is less than zero.</exception>
		public int IndentOffset
		{
			get
			{
				return m_IndentOffset;
			}
			set
			{
				if (value < 0)
				{
					// Zero turns indentation off; a negative value throws and the previous offset
					// is kept.
					throw new ArgumentException("Must not be less than zero.");
				}

				m_IndentOffset = value;
			}
		}

		private string m_NameValueSeparator;

		/// <summary>
		/// Gets or sets the separator string to separate name from value. Default is ": ".
		/// </summary>
		/// <exception cref="System.ArgumentException">Value is null or empty.</exception>
		public string NameValueSeparator
		{
			get
			{
				return m_NameValueSeparator;
			}
			set
			{
				// Stricter than the section strings: empty is rejected too, so names and values
				// always have a separator between them.
				if(string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("Must not be null or empty.");
				}

				m_NameValueSeparator = value;
			}
		}

		/// <summary>
		/// Gets the host's report settings with these values.
		/// </summary>
		internal Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.TextReportSettings Adaptee
		{
			get
			{
				return new Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.TextReportSettings
				{
					SectionPrefix = SectionPrefix,
					SectionSuffix = SectionSuffix,
					IndentOffset = IndentOffset,
					Localize = Localize,
					NameValueSeparator = NameValueSeparator,
				};
			}
		}
	}
}
