namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Properties;
    using WpfHelper.Mvvm;
    using Interfaces;

    /// <summary>
    /// Implements the ViewModel for the blocked page.
    /// </summary>
    public sealed class BlockedViewModel : PageViewModel
    {
        #region Fields

        private ObservableCollection<IBlocker> m_Blockers;
        private string m_Heading;
        private DelegateCommand m_IgnoreCommand;
        private DelegateCommand m_RetryCommand;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockedViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// Common logic view model for the UI.
        /// </param>
        internal BlockedViewModel(CommonUiViewModel commonUiViewModel) : base(Page.Blocked, commonUiViewModel)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the list of programs blocking the installation process.
        /// </summary>
        public ObservableCollection<IBlocker> Blockers
        {
            get
            {
                // The collection is created lazily and never replaced, so bindings stay attached;
                // Update refills it in place.
                return this.m_Blockers ?? (this.m_Blockers = new ObservableCollection<IBlocker>());
            }
        }

        /// <summary>
        /// Gets the message to show in the cancel/close button.
        /// </summary>
        public string CancelOrCloseButtonText
        {
            get
            {
                // When there are errors the button reads Close; with only warnings it reads
                // Cancel.
                return Burn.Blockers.HasErrors ? Resources.CloseButtonText : Resources.CancelButtonText;
            }
        }

        /// <summary>
        /// Gets or sets the heading for the page.
        /// SetupBlockedHeading means that there was an installation blocker to stop the installation.
        /// SetupWarningsHeading will be used when there was a warning that did not block the installation.
        /// </summary>
        public string Heading
        {
            get
            {
                return this.m_Heading;
            }
            set
            {
                if (this.m_Heading != value)
                {
                    this.m_Heading = value;
                    this.OnPropertyChanged("Heading");
                }
            }
        }

        /// <summary>
        /// Updates the heading according to the blockers found.
        /// </summary>
        public void Update()
        {
            // The list is cleared and refilled so it mirrors the current Burn.Blockers, with no
            // leftovers from an earlier detection.
            this.Blockers.Clear();
            foreach (IBlocker blocker in Burn.Blockers)
            {
                this.Blockers.Add(blocker);
            }

            // With no blockers, the heading is left as it was.
            if (Burn.Blockers.HasBlockers)
            {
                this.Heading = Burn.Blockers.HasErrors ? Resources.SetupBlockedHeading : Resources.SetupWarningsHeading;
            }
        }

        #endregion Public Properties

        #region Public Commands

        /// <summary>
        /// Gets the command for the Ignore action.
        /// </summary>
        public ICommand IgnoreCommand
        {
            get
            {
                return this.m_IgnoreCommand ?? (this.m_IgnoreCommand = new DelegateCommand(this.Ignore, this.CanIgnore));
            }
        }

        /// <summary>
        /// Gets the command for the Retry action.
        /// </summary>
        public ICommand RetryCommand
        {
            get
            {
                return this.m_RetryCommand ?? (this.m_RetryCommand = new DelegateCommand(this.Retry, this.CanRetry));
            }
        }

        /// <summary>
        /// Determines wether the Ignore command can be executed.
        /// </summary>
        /// <returns>
        /// True when the command can be executed, false otherwise.
        /// </returns>
        private bool CanIgnore()
        {
            // Ignore is always allowed when there are only warnings. With errors, it needs
            // ignoring not to be suppressed, the bundle to be present, and no fatal errors.
            return !Burn.Blockers.HasErrors || (!Burn.BundleConfiguration.IsUiBlockingErrorsIgnoringSuppressed && Burn.IsBundlePresent && !Burn.Blockers.HasFatalErrors);
        }

        /// <summary>
        /// Determines wether the Retry command can be executed.
        /// </summary>
        /// <returns>
        /// True when the command can be executed, false otherwise.
        /// </returns>
        private bool CanRetry()
        {
            // Retry needs either rechecking to be allowed with no fatal errors, or at least one
            // blocker the user can resolve.
            return (Burn.BundleConfiguration.IsUiBlockingErrorsRecheckingAllowed && !Burn.Blockers.HasFatalErrors) || Burn.Blockers.HasUserResolvableBlockers;
        }

        /// <summary>
        /// Indicates that the user wants to ignore the blockers found and proceed with the process.
        /// </summary>
        private void Ignore()
        {
            Logger.Log(LogLevel.Standard, "[BlockedPage] User selected: Ignore");

            // Only when a present bundle has errors is the plan switched to Modify and the error
            // blockers marked as ignored. Fatal errors are never ignored. Otherwise the plan runs
            // with the action already set.
            if (Burn.IsBundlePresent && ChromeleonBa.Burn.Blockers.HasErrors)
            {
                Logger.LogWarning("[BlockedPage] Setting blockers to be ignored");
                Burn.Result.IgnoreErrorBlockers = !Burn.Blockers.HasFatalErrors;
                Burn.State.PlanAction = LaunchAction.Modify;
            }

            // The window stays disabled after Plan is started, until IsBusy is cleared.
            Burn.Plan();
            this.IsBusy = true;
        }

        /// <summary>
        /// Overrides the instance method to cancel this particular page.
        /// </summary>
        internal override void RequestCancel()
        {
            // With errors, cancel skips the prompt and goes straight to the common view model;
            // with only warnings, the prompt is shown.
            if (Burn.Blockers.HasErrors)
            {
                base.RequestCancel();
            }
            else
            {
                this.CommonUiViewModel.ShowCancelPrompt();
            }
        }

        /// <summary>
        /// Indicates that the user wants to retry the search for blockers.
        /// </summary>
        private void Retry()
        {
            Logger.Log(LogLevel.Standard, "[BlockedPage] User selected: Retry");

            // Detection runs again and the page stays busy until it is handled. The blocker list
            // refreshes only when Update is called.
            Burn.Detect();
            this.IsBusy = true;
        }

        #endregion Public Commands
    }
}
