namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using WpfHelper.Mvvm;

    /// <summary>
    /// Implements the ViewModel for the page that informs about a list of applications using
    /// files needed for the installation process.
    /// </summary>
    public sealed class FilesInUseViewModel : PageViewModel
    {
        /// <summary>
        /// The result defaults to Ignore and only ConfirmCancel changes it here; Continue signals
        /// with whatever value it holds.
        /// </summary>
        private Result m_ExecuteFilesInUseResult = Result.Ignore;
        private string m_HeaderMessage;
        private ICommand m_ContinueCommand;
        private ObservableCollection<string> m_ApplicationCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesInUseViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// Common logic view model for the UI.
        /// </param>
        internal FilesInUseViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.FilesInUse, commonUiViewModel)
        {
        }

        /// <summary>
        /// Gets the command for the Continue action.
        /// </summary>
        public ICommand ContinueCommand
        {
            get
            {
                return this.m_ContinueCommand ?? (this.m_ContinueCommand = new DelegateCommand(this.Continue));
            }
        }

        /// <summary>
        /// Gets the text to show in the headline of the section where the applications using files are being listed.
        /// </summary>
        public string ApplicationListTitle
        {
            get
            {
                // A count of exactly 1 selects the singular text; zero and counts above one both
                // use the plural text.
                return this.Applications.Count == 1 ? Properties.Resources.FilesInUseSingleApplicationList : Properties.Resources.FilesInUseApplicationsList;
            }
        }

        /// <summary>
        /// Gets or sets the list of applications using files needed for the installation process.
        /// </summary>
        public ObservableCollection<string> Applications
        {
            get
            {
                return this.m_ApplicationCollection ?? (this.m_ApplicationCollection = new ObservableCollection<string>());
            }

            set
            {
                // A null value is ignored and the list keeps its contents.
                if (value != null)
                {
                    // The items are copied into the existing collection instead of replacing it,
                    // so views bound to Applications keep their binding.
                    this.m_ApplicationCollection = this.m_ApplicationCollection ?? new ObservableCollection<string>();

                    this.m_ApplicationCollection.Clear();
                    foreach (var application in value)
                    {
                        this.m_ApplicationCollection.Add(application);
                    }

                    // These texts depend on the application count, so they are re-announced after
                    // every refill. Any new count-based message must be added here.
                    this.OnPropertyChanged("ApplicationListTitle");
                    this.OnPropertyChanged("CloseOptionMessage");
                    this.OnPropertyChanged("OptionsMessage");
                    this.OnPropertyChanged("RestartOptionMessage");
                }
            }
        }

        /// <summary>
        /// Gets or sets the result from the execution of the bootstrapper and the actions taken.
        /// </summary>
        public Result ExecuteFilesInUseResult
        {
            get
            {
                return this.m_ExecuteFilesInUseResult;
            }

            set
            {
                if (this.m_ExecuteFilesInUseResult != value)
                {
                    this.m_ExecuteFilesInUseResult = value;
                    this.OnPropertyChanged("ExecuteFilesInUseResult");
                }
            }
        }

        /// <summary>
        /// Gets the message to show in the option for closing the applications using files needed for the installation process.
        /// </summary>
        public string CloseOptionMessage
        {
            get
            {
                return this.Applications.Count == 1 ? Properties.Resources.FilesInUseSingleApplicationCloseOption : Properties.Resources.FilesInUseApplicationsCloseOption;
            }
        }

        /// <summary>
        /// Gets or sets the message to show in the headline of this page.
        /// </summary>
        public string HeaderMessage
        {
            get
            {
                return this.m_HeaderMessage;
            }

            set
            {
                if (value != this.m_HeaderMessage)
                {
                    this.m_HeaderMessage = value;
                    this.OnPropertyChanged("HeaderMessage");
                }
            }
        }

        /// <summary>
        /// Gets the message to show in the section where the options to choose have been presented.
        /// </summary>
        public string OptionsMessage
        {
            get
            {
                return this.Applications.Count == 1 ? Properties.Resources.FilesInUseSingleApplicationOptions : Properties.Resources.FilesInUseApplicationsOptions;
            }
        }

        /// <summary>
        /// Gets the message to show in the option to do nothing and try restart.
        /// </summary>
        public string RestartOptionMessage
        {
            get
            {
                return this.Applications.Count == 1 ? Properties.Resources.FilesInUseSingleApplicationRestartOption : Properties.Resources.FilesInUseApplicationsRestartOption;
            }
        }

        /// <summary>
        /// Confirms and executes the cancel operation.
        /// </summary>
        internal override void ConfirmCancel()
        {
            // The result is set before signalling, so by the time the common view model is told,
            // the result already reads Cancel.
            this.ExecuteFilesInUseResult = Result.Cancel;
            this.CommonUiViewModel.SetExecutedFilesInUse();
        }

        /// <summary>
        /// Executes the command to signal the CommonUiViewModel that the page was explored.
        /// </summary>
        private void Continue()
        {
            // Continue leaves ExecuteFilesInUseResult unchanged.
            this.CommonUiViewModel.SetExecutedFilesInUse();
        }

        /// <summary>
        /// Cancel the current page.
        /// </summary>
        internal override void RequestCancel()
        {
            this.CommonUiViewModel.ShowCancelPrompt();
        }
    }
}
