namespace Brimerel.Bootstrapper.Views
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using Brimerel.Bootstrapper.Interfaces;
    using Brimerel.Bootstrapper.ViewModels;

    /// <summary>
    /// The window of the full user interface: it shows the current page through the page views
    /// of its resources (BootstrapperWindow.xaml).
    /// </summary>
    internal sealed partial class BootstrapperWindow : Window, IView
    {
        internal BootstrapperWindow(CommonUiViewModel viewModel)
        {
            // The view model attaches its window handlers first: InitializeComponent raises
            // Initialized, which applies the font and width of UiResources.
            viewModel.BaView = this;
            DataContext = viewModel;
            InitializeComponent();
        }

        public IntPtr Handle
        {
            get { return new WindowInteropHelper(this).EnsureHandle(); }
        }
    }
}
