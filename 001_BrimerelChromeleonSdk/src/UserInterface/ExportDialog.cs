using System;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Dionex.Common.Controls.ProgressControls;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
    /// <summary>
    ///     Dialog for exporting data.
    /// </summary>
    internal class ExportDialog : AdapterItem<Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsFormExtended>, IExportDialog
    {
        #region Fields

        /// <summary>
        /// Kept so that Export can build a new injection collection from this sequence after the
        /// form closes. The collection passed to the base constructor belongs to the settings form.
        /// </summary>
        private Interfaces.Data.ISequence m_Sequence;

        /// <summary>
        ///     The flag of the object is disposed or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor of Export Dialog.
        /// </summary>
        public ExportDialog(Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequence sequence)
            : base(new Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsFormExtended(
                Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsControl.EditMode.Settings,
                new BatchReportInjectionCollection(sequence.GetAdaptee()),
                BatchMode.Sequence))
        {
            this.m_Sequence = sequence;

            // Export runs only from this close handler, so this subscription is what links an OK
            // close to the actual export.
            this.Adaptee.FormClosed += new FormClosedEventHandler(this.OnAdaptee_FormClosed);
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Export by current selected report and export settings.
        /// </summary>
        private void Export()
        {
            //Current sequence
            var sequence = m_Sequence.GetAdaptee();

            //Sample rows for the specified injections
            BatchReportInjectionCollection sampleRows = new BatchReportInjectionCollection(sequence);

            //Report definition of current selected report
            var reportDefinition = Adaptee.SelectedReportDefinition;
            // When no report is selected, nothing is exported and no progress or log dialog
            // appears.
            if (reportDefinition != null)
            {
                //Channel of current selected report
                string channel = Adaptee.SelectedChannel;

                //Export Settings
                var exportSettings = Adaptee.EditingExportSettings;
                // If the form holds no edited settings, the export settings stored on the selected
                // report definition are used instead.
                if (exportSettings == null)
                {
                    exportSettings = reportDefinition.ExportSettings;
                }

                // Declared outside the using block so the engine's log can still be read after the
                // progress dialog has been disposed.
                BatchExportEngine batchEngine = null;

                //Perform export operation.
                using (WindowsExportFileProgressDialog progressDialog = new WindowsExportFileProgressDialog())
                {
                    // Show the progesss dialog.
                    progressDialog.Show(Adaptee.Owner ?? Adaptee);

                    // Create export engine using the progress dialog.
                    batchEngine = new BatchExportEngine(progressDialog);

                    //Start to export.
                    batchEngine.Export(reportDefinition, sampleRows, channel, exportSettings, BatchMode.Sequence);
                }

                //Log the exported report names.
                if (null != batchEngine) //Some reports are aborted by user.
                {
                    // An empty log means there is nothing to report, so the log dialog only opens
                    // when at least one entry exists.
                    if (batchEngine.Log.LogItems.Count() > 0) // Some reports are not exported successfully.
                    {
                        //Show log dialog.
                        using (Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportLogDialog exportLogDialog = new Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportLogDialog(batchEngine.Log))
                        {
                            // The settings form is already hidden at this point, so the log is
                            // parented to that form's owner instead.
                            exportLogDialog.ShowDialog(this.Adaptee.Owner);
                        }
                    }
                }
            }
            // This runs after the log dialog closes, so the report definition stays alive through
            // the whole export and the log display.
            if (reportDefinition != null)
                reportDefinition.Dispose(true);
        }


        /// <summary>
        ///     Displays the export dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog or <see langword="null"/> if the dialog shouldn't have an owner.
        /// </param>
        public void Show(IWin32Window window)
        {
            this.Adaptee.Show(window);
        }


        /// <summary>
        ///     Displays the export dialog without specifying an owner.
        /// </summary>
        public void Show()
        {
            // Passing null shows the form without an owner.
            Show((IWin32Window)null);
        }


        /// <summary>
        ///     Displays the export dialog as a modal dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog.
        /// </param>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        public System.Windows.Forms.DialogResult ShowDialog(IWin32Window window)
        {
            return this.Adaptee.ShowDialog(window);
        }


        /// <summary>
        ///     Displays the export dialog as a modal dialog without specifying an owner.
        /// </summary>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        public DialogResult ShowDialog()
        {
            return this.ShowDialog((IWin32Window)null);
        }

        #endregion Methods

        #region Properties


        public string Title
        {
            get { return this.Adaptee.Title; }
            set { this.Adaptee.Title = value; }
        }

        #endregion Properties


        #region Eventhandlers

        /// <summary>
        ///     Handles the Form close event of the adapted export settings dialog.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The event arguments.
        /// </param>
        private void OnAdaptee_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only an OK close starts the export. Cancel or closing the window just closes the
            // form.
            if (Adaptee.DialogResult == DialogResult.OK)
            {
                // Hidden first so the progress and log dialogs are not shown on top of the
                // settings form.
                Adaptee.Visible = false;

                Export();
            }
        }

        #endregion Eventhandlers

        #region IDispose

        /// <summary>
        ///     Performs resource defined by this type, such as closing and releasing instances that were created using the type.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release the adaptee only once.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    //Dispose the related object.
                    var adaptee = Adaptee; if (null != adaptee) adaptee.Dispose();
                }
                m_Disposed = true;
            }
        }

        /// <summary>
        ///     Performs resource defined by this type, such as closing and releasing instances that were created using the type.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDispose
    }
}
