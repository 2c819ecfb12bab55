namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using BootstrapperApplicationData;
    using Models;
    using Utilities;
    using CustomControls;
    using WpfHelper.Mvvm;

    /// <summary>
    /// Implements the ViewModel for the customize the experience UI.
    /// </summary>
    public sealed class CustomizeViewModel : PageViewModel, IDataErrorInfo
    {
        #region Fields

        private DelegateCommand m_GoToStartPageCommand;
        private DelegateCommand m_OpenFolderBrowserDialogCommand;
        private string m_InstallFolder;
        private DelegateCommand m_InstallCommand;
        private ObservableCollection<SelectionGroupViewModel> m_SelectionGroups;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomizeViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// Common logic view model for the UI.
        /// </param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506: Avoid excessive class coupling", Justification = "Does not exceed arbitrary limit.")]
        internal CustomizeViewModel(CommonUiViewModel commonUiViewModel) : base(Page.Customize, commonUiViewModel)
        {
            // The folder starts from Burn's value. Edits are written back to Burn only in Install,
            // after sanitizing.
            this.InstallFolder = Burn.InstallFolder;
            // One selection group view model is built per manifest group, once, in manifest order.
            foreach (var manifestSelectionGroup in Burn.Manifest.SelectionGroups)
            {
                this.SelectionGroups.Add(new SelectionGroupViewModel(manifestSelectionGroup));
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the error message for the property.
        /// </summary>
        public string Error
        {
            get
            {
                // The object-level error reflects only the install folder.
                return this.GetValidationError("InstallFolder");
            }
        }

        /// <summary>
        /// Gets or sets the folder where the application should be installed which the user set.
        /// </summary>
        public string InstallFolder
        {
            get
            {
                return this.m_InstallFolder;
            }

            set
            {
                if (this.m_InstallFolder != value)
                {
                    this.m_InstallFolder = value;
                    this.OnPropertyChanged("InstallFolder");
                    // Commands are queried again so the Install button re-evaluates validation
                    // whenever the folder changes.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Gets the list of selection groups created for a page.
        /// </summary>
        public ObservableCollection<SelectionGroupViewModel> SelectionGroups
        {
            get
            {
                return this.m_SelectionGroups ?? (this.m_SelectionGroups = new ObservableCollection<SelectionGroupViewModel>());
            }
        }

        /// <summary>
        /// Gets a value indicating whether the install folder selection should be available.
        /// </summary>
        public bool ShowInstallFolderSelector
        {
            get
            {
                return Burn.IsInstallFolderCustomizable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the shield icon in the button to continue should be shown.
        /// </summary>
        public bool ShowShieldIcon
        {
            get
            {
                return this.CommonUiViewModel.ShowShieldIcon;
            }
        }

        #endregion Public Properties

        #region Public Commands

        /// <summary>
        /// Gets the command for the action to go back to the start page.
        /// </summary>
        public ICommand GoToStartPageCommand
        {
            get
            {
                // Back goes to Maintenance when the bundle is already present, and to Welcome on a first
                // install.
                return this.m_GoToStartPageCommand ?? (this.m_GoToStartPageCommand = new DelegateCommand(() => this.CommonUiViewModel.GoToPage(Burn.IsBundlePresent ? Page.Maintenance : Page.Welcome)));
            }
        }

        /// <summary>
        /// Gets the command for the Install action.
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                return this.m_InstallCommand ?? (this.m_InstallCommand = new DelegateCommand(this.Install, this.CanExecuteInstall));
            }
        }

        /// <summary>
        /// Gets the command for the open folder browser action.
        /// </summary>
        public ICommand OpenFolderBrowserDialogCommand
        {
            get
            {
                return this.m_OpenFolderBrowserDialogCommand ?? (this.m_OpenFolderBrowserDialogCommand = new DelegateCommand(this.OpenFolderBrowserDialog));
            }
        }

        #endregion Public Commands

        #region IDataErrorInfo Public Members

        /// <summary>
        /// Gets the error message with the specific property.
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property to be validated.
        /// </param>
        /// <returns>
        /// Message explaining why the property is in error.
        /// </returns>
        public string this[string propertyName]
        {
            get
            {
                return this.GetValidationError(propertyName);
            }
        }

        #endregion IDataErrorInfo Public Members

        #region Private Methods

        /// <summary>
        /// Determines whether the Install command can be executed.
        /// The criteria to execute is:
        /// - The user accepted the End User License Agreement.
        /// - The model has already planned for install, modify or repair.
        /// - There is no validation error.
        /// </summary>
        /// <returns>
        /// True when the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteInstall()
        {
            // The EULA check applies only when the bundle is not present. The plan must be
            // Install, Modify or Repair, and the folder must have no error; null and empty both
            // count as valid.
            return (Burn.IsBundlePresent || this.CommonUiViewModel.WelcomeViewModel.IsEulaAccepted) && 
                (Burn.PlanAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install ||
                 Burn.PlanAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify ||
                 Burn.PlanAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair) &&
                 string.IsNullOrEmpty(this.Error);
        }

        /// <summary>
        /// Updates the property with a validation error.
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property to be validated.
        /// </param>
        /// <returns>
        /// Validation error for the property.
        /// </returns>
        private string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case "InstallFolder":
                    // The folder is validated only when IsInstallFolderDefined is true; otherwise
                    // the empty string means no error.
                    return this.Burn.IsInstallFolderDefined ? FolderValidator.ValidateFolder(this.InstallFolder) : string.Empty;

                default:
                    // An unknown property name is logged and yields null, which means no error.
                    Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("Unknown property '{0}' being validated on CustomizeViewModel.", propertyName));
                    break;
            }

            return null;
        }

        /// <summary>
        /// Indicates that the user accepts to proceed with the installation process.
        /// </summary>
        private void Install()
        {
            Logger.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, "[CustomizePage] User selected: Install");

            // Remove all the invalid characters and trailing spaces.
            this.InstallFolder = FolderValidator.SanitizePath(this.InstallFolder);
            // Burn receives the sanitized path, and the property is updated as well, so the view
            // shows the folder that is actually used.
            this.Burn.InstallFolder = this.InstallFolder;

            // The install request is registered with the common view model before Plan runs; the
            // page is then busy and the window disabled.
            this.CommonUiViewModel.RequestInstall();
            Burn.Plan();
            this.IsBusy = true;
        }

        /// <summary>
        /// Sets the folder for the installation process through a folder browser dialog.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions have to be logged.")]
        private void OpenFolderBrowserDialog()
        {
            try
            {
                // Rooting the dialog at MyComputer allows browsing across all drives; the
                // description names the bundle.
                var folderBrowserDialog = new FolderBrowserDialog
                {
                    Description = LocalizationHelper.FormatLocalized(Properties.Resources.FolderBrowserDialogDescription, this.Burn.BundleName),
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    ShowNewFolderButton = true
                };

                // The dialog is owned by the bootstrapper window, so it is modal to it.
                DialogResult browserResult = folderBrowserDialog.ShowDialog(this.CommonUiViewModel.BaView);
                // Any result other than OK leaves the folder unchanged.
                if (browserResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.InstallFolder = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception error)
            {
                // Any failure is logged and shown to the user, and the install folder keeps its
                // previous value.
                Logger.LogError("[CustomizePage]", error);
                System.Windows.MessageBox.Show(
                    error.Message,
                    this.CommonUiViewModel.WindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Overrides the instance method to cancel this particular page.
        /// </summary>
        internal override void RequestCancel()
        {
            // Cancel on this page always shows the prompt.
            this.CommonUiViewModel.ShowCancelPrompt();
        }

        #endregion Private Methods
    }
}
