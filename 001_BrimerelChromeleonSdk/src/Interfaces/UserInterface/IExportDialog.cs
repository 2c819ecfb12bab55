namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The dialog that exports a sequence's reports.
    /// </summary>
    public interface IExportDialog : IDisposable
    {
        void Show(IWin32Window window);
        void Show();
        DialogResult ShowDialog(IWin32Window window);
        DialogResult ShowDialog();
        string Title { get; set; }
    }
}
