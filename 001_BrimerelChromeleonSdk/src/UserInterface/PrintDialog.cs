using System;
using System.Linq;
using System.Windows.Forms;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Utilities;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Dionex.Common.Controls.ProgressControls;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
    /// <summary>
    /// Dialog for printing the reports of a sequence.
    /// </summary>
    internal class PrintDialog : AdapterItem<PrintSettingsFormExtended>, IPrintDialog
    {
        private readonly ISequence m_Sequence;

        /// <summary>
        /// Initializes a new <see cref="PrintDialog"/> instance.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        public PrintDialog(ISequence sequence)
            : base(
                new PrintSettingsFormExtended(
                    PrintSettingsControl.EditMode.BatchMode,
                    new BatchReportInjectionCollection(sequence.GetAdaptee())))
        {
            m_Sequence = sequence;
            // Printing is started from the close event, not from the Show or ShowDialog calls.
            // This means it runs for both modal and modeless use.
            Adaptee.FormClosed += OnAdaptee_FormClosed;
        }

        /// <summary>
        /// Prints the selected template for all injections of the sequence, then shows the print
        /// log if it has entries. Nothing happens without a selected template.
        /// </summary>
        private void Print()
        {
            var sequence = m_Sequence.GetAdaptee();

            // A fresh injection collection is built from the sequence at print time, separate from
            // the one given to the form.
            var batchReportInjectionCollection = new BatchReportInjectionCollection(sequence);

            IReportDefinition reportDefinition = Adaptee.SelectedReportDefinition;

            if (reportDefinition != null)
            {
                var channelName = Adaptee.SelectedChannel;

                // Settings edited in the dialog take precedence over the settings stored with the
                // selected template.
                var printSettings = Adaptee.EditingObject ?? reportDefinition.PrintSettings;

                BatchPrintEngine printEngine = null;

                using (var batchProgressDialog = new WindowsProgressDialog())
                {
                    // Without an owner, the settings form itself owns the progress dialog.
                    batchProgressDialog.Show(Adaptee.Owner ?? Adaptee);

                    printEngine = new BatchPrintEngine(batchProgressDialog);

                    if (printSettings.CreateElectronicReport)
                    {
                        try
                        {
                            // the new report is added inside a transaction, so recursive locking is necessary
                            sequence.LockRecursive();
                            var electronicReport = printEngine.Print(
                                reportDefinition,
                                batchReportInjectionCollection,
                                channelName,
                                printSettings);
                            // Print may return no report. In that case nothing is attached to the
                            // sequence.
                            if (electronicReport != null)
                            {
                                // The report is attached to the sequence first and locked
                                // afterwards, so the locked report is the one stored under the
                                // sequence.
                                electronicReport.Parent = sequence;
                                electronicReport.Lock();
                            }
                        }
                        finally
                        {
                            // This runs in finally, so the recursive lock is released even when
                            // printing or attaching the report throws.
                            sequence.TryReleaseRecursiveLock();
                        }
                    }
                    else
                    {
                        printEngine.Print(reportDefinition, batchReportInjectionCollection, channelName, printSettings);
                    }
                }

                // The log is shown only after the progress dialog has been disposed, so the two
                // never overlap. It is skipped when the run logged nothing.
                if (printEngine != null && printEngine.Log.LogItems.Count() > 0)
                {
                    using (var logDialog = new PrintLogDialog(printEngine.Log))
                    {
                        logDialog.ShowDialog(Adaptee.Owner);
                    }
                }
            }
            // The template is disposed after printing, and also when no template was selected and
            // the call is a no-op.
            reportDefinition?.Dispose(true);
        }

        #region IPrintDialog Members

        /// <summary>
        /// Shows a dialog with a specified owner.
        /// </summary>
        /// <param name="window">Any object that implements <see cref="IWin32Window"/> and represents the top-level window that will own the modal dialog box.</param>
        /// <exception cref="InvalidOperationException">The current <see cref="System.Threading.Thread.ApartmentState"/> of the <see cref="System.Threading.Thread"/> is not <see cref="System.Threading.ApartmentState.STA"/> when calling this method.</exception>
        /// <exception cref="Win32Exception">The window handle that <paramref name="window">Owner</paramref> property specifies is not a valid window handle.</exception>
        /// <exception cref="ObjectDisposedException">The dialog is already (being) disposed.</exception>
        public void Show(IWin32Window window)
        {
            Adaptee.Show(window);
        }

        /// <summary>
        /// Shows a dialog.
        /// </summary>
        /// <exception cref="InvalidOperationException">The current <see cref="System.Threading.Thread.ApartmentState"/> of the <see cref="System.Threading.Thread"/> is not <see cref="System.Threading.ApartmentState.STA"/> when calling this method.</exception>
        /// <exception cref="Win32Exception">The window handle that <see cref="Control.Handle">Owner</see> property specifies is not a valid window handle.</exception>
        /// <exception cref="ObjectDisposedException">The dialog is already (being) disposed.</exception>
        /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.IDialog.Show"/>
        public void Show()
        {
            // A null owner lets Windows Forms choose the owner window.
            Show(null);
        }

        /// <summary>
        /// Shows a dialog with a specified owner.
        /// </summary>
        /// <param name="window">Any object that implements <see cref="IWin32Window"/> and represents the top-level window that will own the modal dialog box.</param>
        /// <returns>A <see cref="DialogResult"/> value.</returns>
        /// <exception cref="InvalidOperationException">The current <see cref="System.Threading.Thread.ApartmentState"/> of the <see cref="System.Threading.Thread"/> is not <see cref="System.Threading.ApartmentState.STA"/> when calling this method.</exception>
        /// <exception cref="Win32Exception">The window handle that <paramref name="window">Owner</paramref> property specifies is not a valid window handle.</exception>
        /// <exception cref="ObjectDisposedException">The dialog is already (being) disposed.</exception>
        public DialogResult ShowDialog(IWin32Window window)
        {
            return Adaptee.ShowDialog(window);
        }

        /// <summary>
        /// Shows a dialog.
        /// </summary>
        /// <returns>A <see cref="DialogResult"/> value.</returns>
        /// <exception cref="InvalidOperationException">The current <see cref="System.Threading.Thread.ApartmentState"/> of the <see cref="System.Threading.Thread"/> is not <see cref="System.Threading.ApartmentState.STA"/> when calling this method.</exception>
        /// <exception cref="Win32Exception">The window handle that <see cref="Control.Handle">Owner</see> property specifies is not a valid window handle.</exception>
        /// <exception cref="ObjectDisposedException">The dialog is already (being) disposed.</exception>
        /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.IDialog.ShowDialog()"/>
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        /// <summary>
        /// Dialog title
        /// </summary>
        public string Title
        {
            get { return Adaptee.Title; }
            set { Adaptee.Title = value; }
        }

        private void OnAdaptee_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only a confirmed close prints. Cancel or any other result closes the form without
            // any side effects.
            if (Adaptee.DialogResult == DialogResult.OK)
            {
                // Hide the settings form before printing so that only the progress dialog is
                // visible during the batch run. The form is already closing, so this only affects
                // what the user sees.
                Adaptee.Visible = false;
                Print();
            }
        }

        #endregion IPrintDialog Members

        #region IDisposable Members

        private bool m_Disposed;

        /// <summary>
        /// Disposes the print dialog and all its resources.
        /// </summary>
        /// <param name="disposing">false if not called directly</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless. The form is disposed only once.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    Adaptee?.Dispose();
                }
                m_Disposed = true;
            }
        }

        /// <summary>
        /// Disposes the <see cref="PrintDialog"/> and all its resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
