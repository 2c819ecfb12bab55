/*
 * Shows the Chromeleon electronic report creation wizard for a sequence as a modal dialog, holding
 * a recursive lock on the sequence while it is open. When the user confirms, the new report is
 * attached to that sequence, locked and exposed through the SDK interface. On any other result the
 * report property keeps its earlier value.
 */
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Common;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using ISequence = Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequence;
using IElectronicReport = Brimerel.Chromeleon.Sdk.Interfaces.Data.IElectronicReport;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
	internal class ElectronicReportDialog : AdapterItem<ElectronicReportCreationWizardForm>, IElectronicReportDialog
	{
		public ElectronicReportDialog(ISequence sequence)
			: base(new ElectronicReportCreationWizardForm(sequence.GetAdaptee()))
		{
			m_Sequence = sequence;
		}

		public DialogResult ShowDialog(IWin32Window window)
		{
            var sequence = m_Sequence.GetAdaptee();
            try
            {
                // The finally block releases this lock on every exit path, including an exception
                // thrown by the wizard.
                sequence.LockRecursive();
                var res = Adaptee.ShowDialog(window);
                if (res == DialogResult.OK)
                {
                    var er = Adaptee.ElectronicReport;
                    // The report gets the sequence as its parent before it is locked and wrapped.
                    er.Parent = sequence;
                    er.Lock();
                    m_ElectronicReport = er.GetSdkWrapper() as IElectronicReport;
                }
                return res;
            }
            finally
            {
                sequence.TryReleaseRecursiveLock();
            }
		}

		public DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}

		public string Title 
		{ 
		  get { return Adaptee.Title; }
		  set { Adaptee.Title = value; }
		}

		/// <summary>
		/// Stays null until a ShowDialog call returns OK.
		/// </summary>
		public IElectronicReport ElectronicReport { get { return m_ElectronicReport; } }

		ISequence m_Sequence;
		IElectronicReport m_ElectronicReport;
	}
}
