using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Represents the settings for a text report.
	/// </summary>
	public class TextReportSettings
	{
		private string m_SectionPrefix;
		private string m_SectionSuffix;
		private bool m_Localized;
		private int m_IndentOffset;
		private string m_NameValueSeparator;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextReportSettings"/> class.
		/// </summary>
		public TextReportSettings()
		{
			// With these defaults a section header reads "---- Name ----" and a pair reads "Name:
			// Value".
			SectionPrefix = "---- ";
			SectionSuffix = " ----";
			IndentOffset = 2;
			Localize = true;
			NameValueSeparator = ": ";
		}

		/// <summary>
		/// Gets or sets a value indicating whether to localize this instance.
		/// </summary>
		public bool Localize
		{
			get { return m_Localized; }
			set { m_Localized = value; }
		}

		/// <summary>
		/// Gets or sets the indention of lines after a name value pair separator.
		/// </summary>
		public int IndentOffset
		{
			get { return m_IndentOffset; }
			set
			{
				// Zero means no extra indentation; negatives throw.
				if (value < 0)
				{
					throw new ArgumentException("Must not be less than zero.");
				}
				m_IndentOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets the value seperator of a name value pair entry.
		/// </summary>
		public string NameValueSeparator
		{
			get { return m_NameValueSeparator; }
			set
			{
				// The separator may not be empty, while prefix and suffix may be empty but never
				// null.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("Must not be null or empty.");
				}
				m_NameValueSeparator = value;
			}
		}

		/// <summary>
		/// Gets or sets the prefix of a section entry.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">value is a null reference.</exception>
		public string SectionPrefix
		{
			get { return m_SectionPrefix; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				m_SectionPrefix = value;
			}
		}

		/// <summary>
		/// Gets or sets the suffix of a section entry.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">value is a null reference.</exception>
		public string SectionSuffix
		{
			get { return m_SectionSuffix; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				m_SectionSuffix = value;
			}
		}
	}
}
