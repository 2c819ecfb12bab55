namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    /// <summary>
    /// Implements the ViewModel for the page that represents the application configuration.
    /// </summary>
    public sealed class ConfigurationViewModel : PageViewModel
    {
        #region Fields

        private FrameworkElement m_HostedControl;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// Common logic view model for the UI.
        /// </param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506: Avoid excessive class coupling", Justification = "Does not exceed arbitrary limit.")]
        internal ConfigurationViewModel(CommonUiViewModel commonUiViewModel) : base(Page.Configuration, commonUiViewModel)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the control hosted inside the Common UI textviewer.
        /// </summary>
        public FrameworkElement HostedControl
        {
            get
            {
                return this.m_HostedControl;
            }

            internal set
            {
                // The comparison is by reference, so assigning the same control again raises no
                // notification.
                if (!ReferenceEquals(this.m_HostedControl, value))
                {
                    this.m_HostedControl = value;
                    this.OnPropertyChanged("HostedControl");
                }
            }
        }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Confirms and executes cancel operation.
        /// </summary>
        internal override void ConfirmCancel()
        {
            // Confirming cancel stops the configuration model instead of shutting the application
            // down as the base class does.
            ChromeleonBa.ConfigurationModel.Cancel();
        }

        /// <summary>
        /// Cancel the current page.
        /// </summary>
        internal override void RequestCancel()
        {
            // Cancel here always goes through the prompt page.
            this.CommonUiViewModel.ShowCancelPrompt();
        }

        #endregion Internal Methods
    }
}
