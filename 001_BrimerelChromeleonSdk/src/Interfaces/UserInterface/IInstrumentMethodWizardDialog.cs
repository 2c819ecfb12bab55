namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System.Windows.Forms;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;

    /// <summary>
    /// An interface that represents an instrument method wizard dialog.
    /// </summary>
    public interface IInstrumentMethodWizardDialog
    {
        /// <summary>
        /// Gets the instrument method.
        /// </summary>
        /// <value>
        /// The instrument method.
        /// </value>
        IInstrumentMethod? InstrumentMethod { get; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The <see cref="DialogResult"/>.</returns>
        DialogResult ShowDialog();

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>The <see cref="DialogResult"/>.</returns>
        DialogResult ShowDialog(IWin32Window window);
    }
}
