using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;
using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a UI for customizing the source location when the bootstrapper is unable to find a specific payload.
    /// </summary>
    public sealed class ResolveSourceViewModel : PageViewModel
    {
        private DelegateCommand m_BrowseForFolderCommand;
        private string m_HeaderMessage;
        private string m_ResolvedSourcePath;
        private string m_ResolvedSourcePathExistsMessage;
        private DelegateCommand m_RetryCommand;
        private DispatcherTimer m_Timer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveSourceViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal ResolveSourceViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.ResolveSource, commonUiViewModel)
        {
            //
            // Nothing else to do here.
            //
        }

        /// <summary>
        /// Gets the original bundle source folder.
        /// </summary>
        /// <value>
        /// The original bundle source folder.
        /// </value>
        public string OriginalBundleSourceFolder
        {
            get
            {
                return Burn.BundleOriginalSourceFolder;
            }
        }

        /// <summary>
        /// Gets the timer.
        /// </summary>
        /// <value>
        /// The timer.
        /// </value>
        private DispatcherTimer Timer
        {
            get
            {
                if (null == m_Timer)
                {
                    // The timer is created lazily and its Tick handler is attached only here, so
                    // the handler is wired exactly once. It runs on the UI dispatcher every
                    // second.
                    m_Timer = new DispatcherTimer(DispatcherPriority.Normal) { Interval = TimeSpan.FromSeconds(1) };
                    m_Timer.Tick += this.OnTimerTick;
                }

                return m_Timer;
            }
        }

        /// <summary>
        /// Gets or sets the header message.
        /// </summary>
        /// <value>
        /// The header message.
        /// </value>
        public string HeaderMessage
        {
            get
            {
                return m_HeaderMessage;
            }

            set
            {
                if (!string.Equals(m_HeaderMessage, value))
                {
                    m_HeaderMessage = value;
                    OnPropertyChanged("HeaderMessage");
                }
            }
        }

        /// <summary>
        /// Gets or sets the resolved source path.
        /// </summary>
        /// <value>
        /// The resolved source path.
        /// </value>
        public string ResolvedSourcePath
        {
            get
            {
                // If no path has been set, or the path is empty, the bundle's original source
                // folder is returned instead. Callers therefore never see an empty path from here.
                return (!string.IsNullOrEmpty(m_ResolvedSourcePath)) ? m_ResolvedSourcePath : this.OriginalBundleSourceFolder;
            }
            
            set
            {
                // The comparison ignores case, so a change in case only (for example "d:\setup" to
                // "D:\Setup") is neither stored nor announced.
                if (!string.Equals(m_ResolvedSourcePath, value, StringComparison.OrdinalIgnoreCase))
                {
                    m_ResolvedSourcePath = value;
                    OnPropertyChanged("ResolvedSourcePath");
                }
            }
        }

        /// <summary>
        /// Gets the result set by this or another page.
        /// </summary>
        internal Result ResolveSourceResult { get; private set; }

        /// <summary>
        /// Gets or sets the path exists message.
        /// </summary>
        /// <value>
        /// The path exists message.
        /// </value>
        public string SourcePathExistsMessage
        {
            get
            {
                // Null is turned into an empty string so the bound text is never null.
                return (!string.IsNullOrEmpty(m_ResolvedSourcePathExistsMessage)) ? m_ResolvedSourcePathExistsMessage : string.Empty;
            }
            
            set
            {
                if (!string.Equals(m_ResolvedSourcePathExistsMessage, value))
                {
                    m_ResolvedSourcePathExistsMessage = value;
                    OnPropertyChanged("SourcePathExistsMessage");
                }
            }
        }

        /// <summary>
        /// Gets the browse for folder command.
        /// </summary>
        /// <value>
        /// The browse for folder command.
        /// </value>
        public ICommand BrowseForFolderCommand
        {
            get
            {
                return m_BrowseForFolderCommand ?? (m_BrowseForFolderCommand = new DelegateCommand(() => this.BrowseForFolder()));
            }
        }

        /// <summary>
        /// Gets the retry command.
        /// </summary>
        /// <value>
        /// The retry command.
        /// </value>
        public ICommand RetryCommand
        {
            get
            {
                return m_RetryCommand ?? (m_RetryCommand = new DelegateCommand(() => this.Retry()));
            }
        }

        /// <summary>
        /// Browses for folder.
        /// </summary>
        private void BrowseForFolder()
        {
            try
            {
                // The dialog opens on the current resolved path. The new-folder button is hidden
                // because the source has to be a folder that already exists.
                using (System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog()
                {
                    Description = Brimerel.Bootstrapper.Properties.Resources.ResolveSourceBrowseForFolderDescription,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    SelectedPath = this.ResolvedSourcePath,
                    ShowNewFolderButton = false
                })
                {
                    // The path is replaced only when the user clicks OK and the chosen folder is
                    // non-empty and exists. Otherwise the previous path is kept.
                    if (System.Windows.Forms.DialogResult.OK == folderBrowser.ShowDialog(this.CommonUiViewModel.BaView) && !string.IsNullOrEmpty(folderBrowser.SelectedPath) && Directory.Exists(folderBrowser.SelectedPath))
                    {
                        this.ResolvedSourcePath = folderBrowser.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown in a message box instead of being passed on, so the
                // wizard stays on this page.
                Logger.LogError("[ResolveSource]", ex);
                MessageBox.Show(ex.Message, this.CommonUiViewModel.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Confirms the cancel.
        /// </summary>
        internal override void ConfirmCancel()
        {
            //
            // Set the result on this page if canceled.
            //
            this.ResolveSourceResult = Result.Cancel;
            // On cancel the path goes back to the original source folder and polling stops before
            // the shared UI is told the source step is over.
            this.ResolvedSourcePath = this.OriginalBundleSourceFolder;

            this.Timer.Stop();
            // This call must come after ResolveSourceResult is set, because it signals that the
            // result is ready to read.
            this.CommonUiViewModel.SetSourceResolved();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="payloadItem">The payload item.</param>
        public void Initialize(ManifestPayloadItem payloadItem, bool isContainer)
        {
            // The result is cleared to None on each new request, so a Retry or Cancel from an
            // earlier payload is not carried over.
            this.ResolveSourceResult = Result.None;

            //
            // Try to provide a reasonable message depending on what is being updated.
            //
            if (isContainer)
            {
                // Containers get a generic message. Known packages are named by their display
                // name. Any other payload falls back to the browse description.
                this.HeaderMessage = Brimerel.Bootstrapper.Properties.Resources.ResolveSourceContainerMessage;
            }
            else if (Burn.Packages.Contains(payloadItem.PackageId))
            {
                this.HeaderMessage = LocalizationHelper.FormatLocalized(Brimerel.Bootstrapper.Properties.Resources.ResolveSourcePackageMessage, Burn.Packages[payloadItem.PackageId].DisplayName);
            }
            else
            {
                this.HeaderMessage = Brimerel.Bootstrapper.Properties.Resources.ResolveSourceBrowseForFolderDescription;
            }

            //
            // Try to predetermine the new location as the original source/layout folder + payload root directory name.
            //
            this.ResolvedSourcePath = Path.Combine(this.OriginalBundleSourceFolder, payloadItem.RootDirectoryName);

            // The first existence check runs on the first tick, about one second after the timer
            // starts, so the message stays empty until then.
            this.Timer.Start();
        }

        /// <summary>
        /// Executed with each timer tick to determine if the new source is valid.
        /// </summary>
        /// <param name="sender">Timer sending this event.</param>
        /// <param name="eventArgs">Event arguments sent.</param>
        private void OnTimerTick(object sender, EventArgs eventArgs)
        {
            // Polling picks up a folder that appears later, for example once media is inserted,
            // without any action from the user.
            this.SourcePathExistsMessage = LocalizationHelper.FormatLocalized(
                Directory.Exists(this.ResolvedSourcePath) ? Brimerel.Bootstrapper.Properties.Resources.ResolveSourcePathExistsMessage : Brimerel.Bootstrapper.Properties.Resources.ResolveSourcePathInvalidMessage,
                this.ResolvedSourcePath);
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            this.CommonUiViewModel.ShowCancelPrompt();
        }

        /// <summary>
        /// Retries this instance.
        /// </summary>
        private void Retry()
        {
            Logger.Log(LogLevel.Standard, "[ResolveSourcePage] User selected: Retry");
            this.ResolveSourceResult = Result.Retry;

            // The timer is stopped before the result is handed over, so no further ticks update
            // this page after the choice.
            this.Timer.Stop();
            this.CommonUiViewModel.SetSourceResolved();
        }
    }
}
