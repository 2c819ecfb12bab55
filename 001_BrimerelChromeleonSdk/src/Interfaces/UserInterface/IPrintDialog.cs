namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The dialog that prints a sequence's reports.
    /// </summary>
    public interface IPrintDialog : IDisposable
    {
        void Show(IWin32Window window);
        void Show();
        DialogResult ShowDialog(IWin32Window window);
        DialogResult ShowDialog();
        string Title { get; set; }
    }
}
