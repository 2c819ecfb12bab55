namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Shell;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Models;
    using WpfHelper.Mvvm;

    /// <summary>
    /// Base class for all the ViewModel for pages from the different UIs in the application.
    /// </summary>
    public abstract class PageViewModel : ViewModel
    {
        #region Fields

        private bool m_Busy;
        /// <summary>
        /// The common view model is held weakly, so pages do not keep it alive. Once it has been
        /// collected, the getter returns null and members that use it will throw.
        /// </summary>
        private WeakReference m_CommonUiViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PageViewModel"/> class.
        /// </summary>
        /// <param name="page">
        /// Specific page for which this ViewModel is being created.
        /// </param>
        /// <param name="commonUiViewModel">
        /// Common logic view model for the UI.
        /// </param>
        internal PageViewModel(Page page, CommonUiViewModel commonUiViewModel)
        {
            // The page Id is fixed at construction; Is() compares against it.
            this.CommonUiViewModel = commonUiViewModel;
            this.Id = page;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the bundle name for the bootstrapper application being rendered.
        /// </summary>
        public string BundleName
        {
            get
            {
                return this.CommonUiViewModel.BundleName;
            }
        }

        /// <summary>
        /// Gets the bundle version for the bootstrapper application being rendered.
        /// </summary>
        public Version BundleVersion
        {
            get
            {
                return this.CommonUiViewModel.BundleVersion;
            }
        }

        /// <summary>
        /// Gets the value of the can cancel flag, which is used to enable/disable the Cancel action.
        /// </summary>
        public virtual bool CanCancel
        {
            get
            {
                // By default, cancel is enabled exactly when the page is not busy. Subclasses can
                // override this.
                return !this.IsBusy;
            }
        }

        /// <summary>
        /// Gets the command that triggers the switch to the welcome page to restart the installation process.
        /// </summary>
        public ICommand StartProcessCommand
        {
            get
            {
                return this.CommonUiViewModel.StartProcessCommand;
            }
        }

        /// <summary>
        /// Gets a value representing the visual state of the Windows taskbar item for the bootstrapper application.
        /// </summary>
        public virtual TaskbarItemProgressState TaskbarState
        {
            get
            {
                // Pages that need a different taskbar state override this default of Normal.
                return TaskbarItemProgressState.Normal;
            }
        }

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// Gets the Burn model instance.
        /// </summary>
        internal BurnModel Burn
        {
            [DebuggerStepThrough]
            get
            {
                return ChromeleonBa.Burn;
            }
        }

        /// <summary>
        /// Gets the shared UI logic associated with this page instance.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is a specialized WPF view model that must subscribe to WPF and Burn events and interact with a number of other classes.")]
        protected CommonUiViewModel CommonUiViewModel
        {
            [DebuggerStepThrough]
            get
            {
                // The `as` cast yields null when the weak target has already been collected.
                return this.m_CommonUiViewModel.Target as CommonUiViewModel;
            }

            [DebuggerStepThrough]
            private set
            {
                this.m_CommonUiViewModel = new WeakReference(value);
            }
        }

        /// <summary>
        /// Gets the ID of the page represented by this page.
        /// </summary>
        internal Page Id { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this page is busy.
        /// A busy page will not be able to be discarded (when the user closes the application)
        /// because there sill be pending operations.
        /// </summary>
        internal bool IsBusy
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_Busy;
            }

            [DebuggerStepThrough]
            set
            {
                this.m_Busy = value;
                // Being busy disables the whole window, and command CanExecute is queried again so
                // buttons such as Cancel update at once. No PropertyChanged is raised for IsBusy,
                // and the setter runs even when the value is unchanged.
                this.CommonUiViewModel.BaView.IsEnabled = !this.m_Busy;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion Internal Properties

        #region Protected Properties

        /// <summary>
        /// Provides an instance of the logger.
        /// </summary>
        protected static Interfaces.IBurnLogger Logger
        {
            [DebuggerStepThrough]
            get
            {
                return ChromeleonBa.Logger;
            }
        }

        #endregion Protected Properties

        #region Internal Methods

        /// <summary>
        /// Confirms and executes the cancel operation.
        /// </summary>
        internal virtual void ConfirmCancel()
        {
            // The default confirmation shuts the application down. Pages with a running model
            // override this.
            this.CommonUiViewModel.Shutdown();
        }

        /// <summary>
        /// Returns whether the current page is the given page.
        /// </summary>
        /// <param name="page">
        /// Page to check for equality.
        /// </param>
        /// <returns>
        /// True if the pages are equal, false otherwise.
        /// </returns>
        internal bool Is(Page page)
        {
            return this.Id == page;
        }

        /// <summary>
        /// Requests cancel on the execution, prompting the user closing the UI.
        /// </summary>
        internal virtual void RequestCancel()
        {
            // The default hands the cancel decision to the common view model. Pages override this
            // either to show the cancel prompt or to ignore the request.
            this.CommonUiViewModel.ConfirmCancel();
        }

        #endregion Internal Methods
    }
}
