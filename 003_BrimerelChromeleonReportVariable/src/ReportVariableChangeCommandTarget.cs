/*
 * Exposes a report variable interactor to the layout framework through the change-command target
 * interface. It accepts no commands. It answers a status query only for its own status id, so
 * callers can fetch the interactor it was built around.
 */
using System;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Dionex.Common.LogicUtil.Commands;

namespace Brimerel.Chromeleon.ReportVariablesView
{
	public class ReportVariableChangeCommandTarget : IChangeCommandTarget
	{
		public const string StatusId_ReportVariableObjectInteractor = "ReportVariableObjectInteractor";

		private readonly IReportVariableObjectInteractor m_Interactor;

		public ReportVariableChangeCommandTarget(IReportVariableObjectInteractor interactor)
		{
			m_Interactor = interactor;
		}

		MayExecuteResult IChangeCommandTarget.MayExecute(IChangeCommand command)
		{
			return MayExecuteResult.None;
		}

		void IChangeCommandTarget.Execute(IChangeCommand command)
		{
		}

		object IChangeCommandTarget.QueryStatus(string statusId, object parameter)
		{
			// Any other status id, including null, gets null, so callers must pass exactly this
			// constant to obtain the interactor.
			if (statusId == StatusId_ReportVariableObjectInteractor)
			{
				return m_Interactor;
			}
			return null;
		}

		event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged
		{
			add
			{
			}
			remove
			{
			}
		}
	}
}
