/*
 * Builds the SDK's dialog objects behind IUserInterfaceFactory and returns a new dialog on each
 * call. The constructor logs a warning when it is not running on the WinForms GUI thread. The
 * print, export and electronic report dialogs are each built inside a spreadsheet side-by-side
 * activation context scope. The instrument dialogs first make sure instrument access has been
 * fetched from CmSdk; the factory keeps that object in a field so it is fetched once.
 */
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.UserManagement;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
    internal class UserInterfaceFactory : IUserInterfaceFactory
    {
        private IInstrumentAccess m_InstrumentAccess;
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(UserInterfaceFactory));

        public UserInterfaceFactory(IItemFactory factory)
        {
            // This check only logs a warning, so construction still goes ahead on any thread.
            if (!CmSdk.IsWinFormsGuiThread())
            {
                s_Logger.Warn("It seems the user interface factory was created on a non UI thread.");
            }
        }

        public IObjectPickerDialog CreateObjectPickerDialog()
        {
            return new ObjectPickerDialog();
        }

        public IPrintDialog CreatePrintDialog(ISequence sequence)
        {
            // The activation scope only covers the constructor call, because the using block ends
            // when the new dialog is returned.
            using (new Dionex.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            {
                return new PrintDialog(sequence);
            }
        }

        public IExportDialog CreateExportDialog(ISequence sequence)
        {
            using (new Dionex.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            {
                return new ExportDialog(sequence);
            }
        }

        public IElectronicReportDialog CreateElectronicReportDialog(ISequence sequence)
        {
            using (new Dionex.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            {
                return new ElectronicReportDialog(sequence);
            }
        }

        public IInstrumentMethodWizardDialog CreateInstrumentMethodWizardDialog(IInstrument instrument)
        {
            // Instrument access is set up before the privilege check and before the dialog is
            // constructed.
            AssureInstrumentAccessInitialized();
            UserManagementHelper.CheckPrivilege("CreateInstrumentMethod");

            return new InstrumentMethodWizardDialog(instrument);
        }

        public IInstrumentSelectorDialog CreateInstrumentSelectorDialog()
        {
            AssureInstrumentAccessInitialized();
            return new InstrumentSelectorDialog();
        }

        public IInstrumentCommandDialog CreateInstrumentCommandDialog(IInstrument instrument)
        {
            AssureInstrumentAccessInitialized();

            var instrumentCommandDialog = new InstrumentCommandDialog
            {
                Instrument = instrument
            };

            return instrumentCommandDialog;
        }

        /// <summary>
        /// Fetches instrument access lazily. The first call stores the result, and later calls
        /// reuse it; a null result is requested again on the next call.
        /// </summary>
        private void AssureInstrumentAccessInitialized()
        {
            if (m_InstrumentAccess == null)
            {
                m_InstrumentAccess = CmSdk.GetInstrumentAccess();
            }
        }
    }
}
