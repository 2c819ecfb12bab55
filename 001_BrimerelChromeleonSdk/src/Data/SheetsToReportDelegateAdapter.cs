using System;
using System.Collections;
using System.Collections.Generic;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Custom SheetsToReport Delegate for ReportTemplate.
	/// </summary>
	internal class SheetsToReportDelegateAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SheetsToReportDelegateAdapter"/> class.
		/// </summary>
		/// <param name="reportTemplate">The report template.</param>
		/// <param name="sheetsToReportDelegate">The delegate.</param>
		public SheetsToReportDelegateAdapter(Interfaces.Data.IReportTemplate reportTemplate, Func<Interfaces.Data.IReportTemplate, Interfaces.Data.IInjection, IEnumerable<string>> sheetsToReportDelegate)
		{
			// Both values are stored as given, with no null check. A null delegate only fails
			// later, when GetSheetsToReport is called.
			m_ReportTemplate = reportTemplate;
			m_SheetsToReportDelegate = sheetsToReportDelegate;
		}

		private Interfaces.Data.IReportTemplate m_ReportTemplate;
		private Func<Interfaces.Data.IReportTemplate, Interfaces.Data.IInjection, IEnumerable<string>> m_SheetsToReportDelegate;

		/// <summary>
		/// Gets the sheets to report.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <returns></returns>
		public IEnumerable<string> GetSheetsToReport(IInjection injection)
		{
			// The injection is wrapped into its SDK type before it reaches the caller's rule.
			// Because of the 'as' cast, if the wrapper does not implement the SDK injection
			// interface, the delegate receives null rather than an exception. Whatever sequence
			// the delegate returns, including null, is passed back unchanged.
			return m_SheetsToReportDelegate.Invoke(m_ReportTemplate, injection.GetSdkWrapper() as Interfaces.Data.IInjection);
		}
	}
}
