namespace Brimerel.Bootstrapper.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interop;
    using Brimerel.Bootstrapper.Interfaces;
    using Brimerel.Bootstrapper.ViewModels;

    /// <summary>
    /// A plain window showing the current page of the full user interface.
    /// </summary>
    internal sealed class BootstrapperWindow : Window, IView
    {
        internal BootstrapperWindow(CommonUiViewModel viewModel)
        {
            DataContext = viewModel;
            Width = 600;
            Height = 450;
            SetBinding(TitleProperty, new Binding("WindowTitle"));
            var page = new ContentControl();
            page.SetBinding(ContentControl.ContentProperty, new Binding("CurrentPage"));
            Content = page;
        }

        public IntPtr Handle
        {
            get { return new WindowInteropHelper(this).EnsureHandle(); }
        }
    }
}
