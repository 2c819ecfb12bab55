namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// An interface which represents a dialog.
    /// </summary>
    public interface IDialog : IDisposable
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="window">The owner window.</param>
        void Show(IWin32Window window);

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>The <see cref="DialogResult"/>.</returns>
        DialogResult ShowDialog();

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <param name="window">The owner window.</param>
        /// <returns>The <see cref="DialogResult"/>.</returns>
        DialogResult ShowDialog(IWin32Window window);

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }
    }
}
