namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System.Windows.Forms;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;

    /// <summary>
    /// An interface which represents an electronic report dialog.
    /// </summary>
    public interface IElectronicReportDialog
    {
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

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }

        /// <summary>
        /// Gets the electronic report.
        /// </summary>
        /// <value>
        /// The electronic report.
        /// </value>
        IElectronicReport ElectronicReport { get; }
    }
}
