/*
 * Progress event data for the qualification step: the percentage goes to the base
 * ProgressChangedEventArgs with no user state, and the current task text and reported state are
 * stored once and exposed read-only.
 */
using System.ComponentModel;

namespace Brimerel.Bootstrapper.Models
{
	public sealed class InstallationQualificationProgressEventArgs : ProgressChangedEventArgs
	{
		private readonly string m_CurrentTask;

		private readonly PostInstallStepCompleteState m_State;

		public InstallationQualificationProgressEventArgs(int overallProgress, string currentTask, PostInstallStepCompleteState state) : base(overallProgress, null)
		{
			m_CurrentTask = currentTask;
			m_State = state;
		}

		public string CurrentTask
		{
			get
			{
				return m_CurrentTask;
			}
		}

		public PostInstallStepCompleteState State
		{
			get
			{
				return m_State;
			}
		}
	}
}
