namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// The factory for user interfaces.
    /// </summary>
    public interface IUserInterfaceFactory
    {
        /// <summary>
        /// Creates the object picker dialog.
        /// </summary>
        /// <returns><see cref="IObjectPickerDialog"/> instance.</returns>
        IObjectPickerDialog CreateObjectPickerDialog();

        /// <summary>
        /// Creates the print dialog.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns><see cref="IPrintDialog"/> instance.</returns>
        IPrintDialog CreatePrintDialog(ISequence sequence);

        /// <summary>
        /// Creates the export dialog.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns><see cref="IExportDialog"/> instance.</returns>
        IExportDialog CreateExportDialog(ISequence sequence);

        /// <summary>
        /// Creates the electronic report dialog.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns><see cref="IElectronicReportDialog" /> instance.</returns>
        IElectronicReportDialog CreateElectronicReportDialog(ISequence sequence);

        /// <summary>
        /// Creates the instrument method wizard dialog.
        /// </summary>
        /// <param name="instrument">The instrument for which the wizard should be created..</param>
        /// <returns><see cref="IInstrumentMethodWizardDialog"/> instance.</returns>
        IInstrumentMethodWizardDialog CreateInstrumentMethodWizardDialog(IInstrument instrument);

        /// <summary>
        /// Creates the instrument selector dialog.
        /// </summary>
        /// <returns><see cref="IInstrumentSelectorDialog" /> instance.</returns>
        IInstrumentSelectorDialog CreateInstrumentSelectorDialog();

        /// <summary>
        /// Creates the instrument command dialog.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <returns><see cref="IInstrumentCommandDialog" /> instance.</returns>
        IInstrumentCommandDialog CreateInstrumentCommandDialog(IInstrument instrument);
    }
}
