/*
 * Immutable event data for the end of the installation qualification step: the final state goes to
 * the base class, and the error count, warning count and report location are stored once in the
 * constructor and exposed read-only.
 */
using System;

namespace Brimerel.Bootstrapper.Models
{
	public sealed class InstallationQualificationCompleteEventArgs : PostInstallStepCompleteEventArgs
	{
		private readonly Uri m_ReportUri;

		private readonly int m_NumberOfErrors;

		private readonly int m_NumberOfWarnings;

		public InstallationQualificationCompleteEventArgs(PostInstallStepCompleteState state, int numberOfErrors, int numberOfWarnings, Uri reportUri) : base(state)
		{
			m_ReportUri = reportUri;
			m_NumberOfErrors = numberOfErrors;
			m_NumberOfWarnings = numberOfWarnings;
		}

		public int NumberOfWarnings
		{
			get
			{
				return m_NumberOfWarnings;
			}
		}

		public int NumberOfErrors
		{
			get
			{
				return m_NumberOfErrors;
			}
		}

		public Uri ReportUri
		{
			get
			{
				return m_ReportUri;
			}
		}
	}
}
