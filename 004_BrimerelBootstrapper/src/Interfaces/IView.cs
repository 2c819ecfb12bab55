namespace Brimerel.Bootstrapper.Interfaces
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Every member matches one on a WPF Window, so a window can implement this directly;
    /// IWin32Window adds the Handle that WinForms dialogs accept as an owner.
    /// </summary>
    internal interface IView : System.Windows.Forms.IWin32Window
    {
        void DragMove();

        event CancelEventHandler Closing;

        event System.EventHandler Initialized;

        bool IsEnabled { get; set; }

        event RoutedEventHandler Loaded;

        event MouseButtonEventHandler MouseLeftButtonDown;

        WindowState WindowState { get; set; }
    }
}
