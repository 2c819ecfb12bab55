/*
 * Coordinates the installer's WPF window with the Burn engine. Engine callbacks, which arrive on a
 * thread other than the UI thread, update lazily created page view models through the dispatcher
 * context and choose which page is shown. Some callbacks (detect begin, files in use, source
 * resolution) block their thread on wait handles until the UI signals back through OnViewLoaded,
 * SetExecutedFilesInUse or SetSourceResolved. Cancelation is a set of thread-safe flags read by
 * both threads: a page requests it, and the user then confirms or aborts it. While a request is
 * pending, SwitchToPage refuses some pages unless forced. Each page switch sets an enter direction
 * that a timer clears 750 ms later.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.Utilities;
using Brimerel.Bootstrapper.ViewModels.CustomControls;
using Brimerel.Bootstrapper.ViewModels.Pages;
using Brimerel.Bootstrapper.WpfHelper;
using Brimerel.Bootstrapper.WpfHelper.Mvvm;

#endregion

namespace Brimerel.Bootstrapper.ViewModels
{
    using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

    /// <summary>
    /// Base view model for the bootstrapper window. It overrides the engine event handlers of
    /// BootstrapperApplicationViewModel and owns page navigation, cancelation state and the
    /// hand-off between the engine and UI threads. The constructor is protected, so only subclasses
    /// create instances.
    /// </summary>
    public class CommonUiViewModel : BootstrapperApplicationViewModel
    {
        #region Animation

        /// <summary>
        /// Slide direction for page transitions. SwitchToPage picks Right when moving to a page
        /// with a higher Page id, Left for a lower or equal id, and None when the first page shown
        /// is Blocked.
        /// </summary>
        public enum Direction
        {
            None,
            Left,
            Right
        }

        #endregion

        #region Fields

        /// <summary>
        /// Manual-reset: OnDetectBegin sets it once and nothing here resets it, so every
        /// WaitForDetectBegin call after the first detection returns at once.
        /// </summary>
        private readonly ManualResetEvent m_DetectBeginEvent = new ManualResetEvent(false);
        /// <summary>
        /// Released by SetExecutedFilesInUse and waited on by OnExecuteFilesInUse.
        /// </summary>
        private readonly AutoResetEvent m_ExecutedFilesInUseEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by OnViewLoaded. OnDetectBegin blocks on it, so detection cannot go past its first
        /// callback until the window has loaded.
        /// </summary>
        private readonly ManualResetEvent m_ViewLoadedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto-reset pair of SetSourceResolved and OnResolveSource. Each resolve-source prompt
        /// consumes exactly one signal.
        /// </summary>
        private readonly AutoResetEvent m_SourceResolvedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset: set by ConfirmRestartNow and never reset here, so after one confirmation
        /// WaitForRestartNowConfirmation no longer blocks.
        /// </summary>
        private readonly ManualResetEvent m_RestartNowEvent = new ManualResetEvent(false);

        //thread-safe events that are being set/reset independantly by the UI thread and the background thread
        private readonly ThreadSafeFlag m_IsAnimating = new ThreadSafeFlag(false);
        /// <summary>
        /// Set by ConfirmCancel and never reset in this class. Once the user confirms, CanCancel
        /// stays false for the rest of the run.
        /// </summary>
        private readonly ThreadSafeFlag m_IsCanceledEvent = new ThreadSafeFlag(false);
        /// <summary>
        /// Starts true. OnApplyBegin clears it through DisableCanceling, and prompts and package
        /// execution set it again through EnableCanceling.
        /// </summary>
        private readonly ThreadSafeFlag m_IsCancelEnabledEvent = new ThreadSafeFlag(true);
        /// <summary>
        /// Set by Cancel and cleared by AbortCancel. While it is set, CanCancel rejects further
        /// requests, and SwitchToPage refuses the Configuration, Progress and
        /// InstallationQualification pages unless forced.
        /// </summary>
        private readonly ThreadSafeFlag m_IsCancelRequestedEvent = new ThreadSafeFlag(false);
        /// <summary>
        /// Initial state comes from Burn.CanInstallImmediately. Afterwards only RequestInstall sets
        /// it.
        /// </summary>
        private readonly ThreadSafeFlag m_IsInstallRequestedEvent = new ThreadSafeFlag(Burn.CanInstallImmediately);
        /// <summary>
        /// Set whenever the Customize page is shown and cleared only by ResetReplanningRequest.
        /// </summary>
        private readonly ThreadSafeFlag m_IsReplanningRequiredEvent = new ThreadSafeFlag(false);

        /// <summary>
        /// The window being driven. Assign it through BaView so its events are hooked and unhooked
        /// in pairs.
        /// </summary>
        private Brimerel.Bootstrapper.Interfaces.IView m_View;
        private BlockedViewModel m_BlockedViewModel;
        private CancelPromptViewModel m_CancelPromptViewModel;
        private ConfigurationViewModel m_ConfigurationViewModel;
        private CustomizeViewModel m_CustomizeViewModel;
        private FilesInUseViewModel m_FilesInUseViewModel;
        private FinishedViewModel m_FinishedViewModel;
        private InstallationQualificationViewModel m_InstallationQualificationViewModel;
        private MaintenanceViewModel m_MaintenanceViewModel;
        private PreparationViewModel m_PreparationViewModel;
        private ProgressViewModel m_ProgressViewModel;
        private RebootPromptViewModel m_RebootPromptViewModel;
        private ResolveSourceViewModel m_ResolveSourceViewModel;
        /// <summary>
        /// Exposed as TaskbarItemViewModel; ConfirmCancel pauses its progress state.
        /// </summary>
        private OverallProgressViewModel m_TaskbarItemViewModel;
        private WelcomeViewModel m_WelcomeViewModel;

        private DelegateCommand m_AbortCancelCommand;
        private DelegateCommand<PageViewModel> m_CancelCommand;
        private DelegateCommand<PageViewModel> m_CloseCommand;
        private DelegateCommand m_ConfirmCancelCommand;
        private DelegateCommand<string> m_LaunchCommand;
        private DelegateCommand m_MinimizeCommand;

        /// <summary>
        /// Changed only through the CurrentPage setter, which moves the old value into
        /// m_PreviousPage.
        /// </summary>
        private PageViewModel m_CurrentPage;
        private PageViewModel m_PreviousPage;

        /// <summary>
        /// Created on first use by AnimationResetTimer.
        /// </summary>
        private DispatcherTimer m_AnimationResetTimer;
        private Direction m_EnterDirection;
        private WpfContext m_WpfContext;

        #endregion

        #region Constructors

        protected CommonUiViewModel() { }

        #endregion

        #region Properties

        /// <summary>
        /// The timer is created on first read and bound to the dispatcher of the reading thread.
        /// Its tick sets EnterDirection to None, and that setter stops the timer, so each non-None
        /// direction is cleared once. For example, Right is set at 0 ms and reset to None at about
        /// 750 ms.
        /// </summary>
        private DispatcherTimer AnimationResetTimer
        {
            get
            {
                if (m_AnimationResetTimer == null)
                {
                    m_AnimationResetTimer = new DispatcherTimer(DispatcherPriority.Normal)
                    {
                        Interval = TimeSpan.FromMilliseconds(750)
                    };
                    m_AnimationResetTimer.Tick += (sender, args) => EnterDirection = Direction.None;
                }

                return m_AnimationResetTimer;
            }
        }

        /// <summary>
        /// The setter unhooks the old view (a null old view is allowed) and then hooks the new one.
        /// Initialize reads the new view's Handle, so a view object has to be supplied.
        /// </summary>
        internal Brimerel.Bootstrapper.Interfaces.IView BaView
        {
            get { return m_View; }
            set
            {
                Uninitialize(m_View);

                m_View = value;

                Initialize(m_View);
            }
        }


        public string BundleName
        {
            get { return Burn.BundleName; }
        }

        internal Version BundleVersion
        {
            get { return Burn.BundleVersion; }
        }

        /// <summary>
        /// The context wraps the dispatcher of whichever thread first reads this property. That
        /// first read therefore has to happen on the UI thread for later InvokeIfRequired calls to
        /// reach the window. Unhandled dispatcher exceptions are routed to
        /// OnUnhandledDispatcherException once, when the context is created.
        /// </summary>
        internal WpfContext Context
        {
            get
            {
                if (m_WpfContext == null)
                {
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                    dispatcher.UnhandledException += OnUnhandledDispatcherException;

                    m_WpfContext = new WpfContext(dispatcher);
                    m_WpfContext.ShutdownStarted += (sender, args) => Logger.Log(LogLevel.Standard, @"[ViewModel] Dispatcher shutdown started");
                    m_WpfContext.ShutdownFinished += (sender, args) => Logger.Log(LogLevel.Standard, @"[ViewModel] Dispatcher shutdown finished");
                }

                return m_WpfContext;
            }
        }

        /// <summary>
        /// The page changes only when a different instance is assigned. The outgoing page becomes
        /// PreviousPage, so selecting the current page again leaves both properties and their
        /// notifications untouched. The log line reads value.Id, so the assigned value is expected
        /// to be a page.
        /// </summary>
        public PageViewModel CurrentPage
        {
            get { return m_CurrentPage; }
            private set
            {
                if (m_CurrentPage != value)
                {
                    Logger.Log(LogLevel.Standard, @"[ViewModel] Going to " + value.Id + @" page.");
                    PreviousPage = m_CurrentPage;
                    m_CurrentPage = value;
                    OnPropertyChanged("CurrentPage");
                }
            }
        }

        /// <summary>
        /// A change to a real direction invalidates command state before starting the reset timer.
        /// A change back to None stops the timer first and then invalidates, so the CanExecute of
        /// CancelCommand (which checks IsAnimating) and AbortCancelCommand is evaluated again after
        /// each transition.
        /// </summary>
        public Direction EnterDirection
        {
            get { return m_EnterDirection; }
            set
            {
                if (m_EnterDirection != value)
                {
                    m_EnterDirection = value;
                    OnPropertyChanged("EnterDirection");

                    if (value != Direction.None)
                    {
                        CommandManager.InvalidateRequerySuggested();
                        AnimationResetTimer.Start();
                    }
                    else
                    {
                        AnimationResetTimer.Stop();
                        CommandManager.InvalidateRequerySuggested();
                    }
                }
            }
        }

        /// <summary>
        /// Read by CanCancel, so cancelation is refused while this flag is set.
        /// </summary>
        internal bool IsAnimating
        {
            get { return m_IsAnimating.IsSet; }
        }

        internal bool IsCanceled
        {
            get { return m_IsCanceledEvent.IsSet; }
        }

        private bool IsCancelEnabled
        {
            get { return m_IsCancelEnabledEvent.IsSet; }
        }

        internal bool IsCancelRequested
        {
            get { return m_IsCancelRequestedEvent.IsSet; }
        }

        internal bool IsInstallRequested
        {
            get { return m_IsInstallRequestedEvent.IsSet; }
        }

        internal bool IsReplanningRequired
        {
            get { return m_IsReplanningRequiredEvent.IsSet; }
        }

        /// <summary>
        /// AbortCancelCommand can run only while this is set and differs from CurrentPage.
        /// </summary>
        public PageViewModel PreviousPage
        {
            get { return m_PreviousPage; }
            set
            {
                if (m_PreviousPage != value)
                {
                    m_PreviousPage = value;
                    OnPropertyChanged("PreviousPage");
                }
            }
        }

        /// <summary>
        /// The page that last passed Cancel. AbortCancel and ConfirmCancel hand it to
        /// GotoCancelConfirmationPage to decide where to go.
        /// </summary>
        private PageViewModel RequestingPage { get; set; }

        /// <summary>
        /// True only when the process is not in the Administrators role and the OS major version is
        /// at least 6. For example, version 6.1 with a non-elevated token shows the shield, while
        /// version 5.1 never does.
        /// </summary>
        public bool ShowShieldIcon
        {
            get
            {
                return !CheckIfElevated() && Environment.OSVersion.Version.Major >= 6;
            }
        }

        public string WindowTitle
        {
            get { return Burn.WindowTitle; }
        }

        /// <summary>
        /// Copied from the view in Initialize and set back to IntPtr.Zero in Uninitialize.
        /// </summary>
        internal IntPtr WindowHandle { get; private set; }

        #endregion

        #region Page Properties

        /// <summary>
        /// Each page view model is created on first read with this instance as its owner. The same
        /// instance is reused afterwards, so page state survives navigating away and back.
        /// </summary>
        protected BlockedViewModel BlockedViewModel
        {
            get { return m_BlockedViewModel ?? (m_BlockedViewModel = new BlockedViewModel(this)); }
        }


        private CancelPromptViewModel CancelPromptViewModel
        {
            get { return m_CancelPromptViewModel ?? (m_CancelPromptViewModel = new CancelPromptViewModel(this)); }
        }

        protected ConfigurationViewModel ConfigurationViewModel
        {
            get { return m_ConfigurationViewModel ?? (m_ConfigurationViewModel = new ConfigurationViewModel(this)); }
        }

        private CustomizeViewModel CustomizeViewModel
        {
            get { return m_CustomizeViewModel ?? (m_CustomizeViewModel = new CustomizeViewModel(this)); }
        }

        private FilesInUseViewModel FilesInUseViewModel
        {
            get { return m_FilesInUseViewModel ?? (m_FilesInUseViewModel = new FilesInUseViewModel(this)); }
        }

        private FinishedViewModel FinishedViewModel
        {
            get { return m_FinishedViewModel ?? (m_FinishedViewModel = new FinishedViewModel(this)); }
        }

        protected InstallationQualificationViewModel InstallationQualificationViewModel
        {
            get { return m_InstallationQualificationViewModel ?? (m_InstallationQualificationViewModel = new InstallationQualificationViewModel(this)); }
        }

        private PreparationViewModel PreparationViewModel
        {
            get { return m_PreparationViewModel ?? (m_PreparationViewModel = new PreparationViewModel(this)); }
        }

        private ProgressViewModel ProgressViewModel
        {
            get { return m_ProgressViewModel ?? (m_ProgressViewModel = new ProgressViewModel(this)); }
        }

        private MaintenanceViewModel MaintenanceViewModel
        {
            get { return m_MaintenanceViewModel ?? (m_MaintenanceViewModel = new MaintenanceViewModel(this)); }
        }

        private RebootPromptViewModel RebootPromptViewModel
        {
            get { return m_RebootPromptViewModel ?? (m_RebootPromptViewModel = new RebootPromptViewModel(this)); }
        }

        private ResolveSourceViewModel ResolveSourceViewModel
        {
            get { return m_ResolveSourceViewModel ?? (m_ResolveSourceViewModel = new ResolveSourceViewModel(this)); }
        }

        /// <summary>
        /// Created on first read with the overall progress description already filled in.
        /// </summary>
        public OverallProgressViewModel TaskbarItemViewModel
        {
            get
            {
                return m_TaskbarItemViewModel ?? (m_TaskbarItemViewModel = new OverallProgressViewModel(this)
                {
                    Description = Resources.OverallProgressDescription
                });
            }
        }

        /// <summary>
        /// Same lazy creation as the other pages, written as an assignment so the field is always
        /// written back.
        /// </summary>
        internal WelcomeViewModel WelcomeViewModel
        {
            get { return m_WelcomeViewModel = m_WelcomeViewModel ?? new WelcomeViewModel(this); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs AbortCancel. It is executable only when there is a previous page distinct from the
        /// current one.
        /// </summary>
        public ICommand AbortCancelCommand
        {
            get
            {
                return m_AbortCancelCommand ?? (m_AbortCancelCommand = new DelegateCommand(AbortCancel,
                    delegate { return (PreviousPage != null && PreviousPage != CurrentPage); }));
            }
        }

        /// <summary>
        /// Uses CanCancel as CanExecute. Cancel repeats the same check, because OnViewClosing and
        /// OnErrorElevate call it directly.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return m_CancelCommand ?? (m_CancelCommand = new DelegateCommand<PageViewModel>(Cancel, CanCancel)); }
        }

        /// <summary>
        /// Has no CanExecute, so it is always available. Any page closing the window shuts down the
        /// UI through Shutdown.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return m_CloseCommand ?? (m_CloseCommand = new DelegateCommand<PageViewModel>(Close)); }
        }

        public ICommand ConfirmCancelCommand
        {
            get { return m_ConfirmCancelCommand ?? (m_ConfirmCancelCommand = new DelegateCommand(ConfirmCancel)); }
        }

        /// <summary>
        /// Writes m_View directly, so it needs a view attached through BaView.
        /// </summary>
        public ICommand MinimizeCommand
        {
            get { return m_MinimizeCommand ?? (m_MinimizeCommand = new DelegateCommand(() => m_View.WindowState = WindowState.Minimized)); }
        }

        public ICommand StartProcessCommand
        {
            get { return m_LaunchCommand ?? (m_LaunchCommand = new DelegateCommand<string>(StartProcess)); }
        }

        #endregion

        #region Base Event Handlers

        /// <summary>
        /// Canceling is disabled before the base handler runs, so no cancel request can start once
        /// apply has begun. The description is set before the Progress page is requested. The
        /// navigation is not forced, so a pending cancel request keeps the current page.
        /// </summary>
        protected override void OnApplyBegin(ApplyBeginEventArgs eventArgs)
        {
            DisableCanceling();
            base.OnApplyBegin(eventArgs);
            Context.InvokeIfRequired(() =>
            {
                ProgressViewModel.CurrentApplicableItemProgressViewModel.Description = Resources.ActionInitializing;
            });

            GoToPage(Page.Progress);
        }

        /// <summary>
        /// Records a caching failure only outside uninstall, only for statuses that are neither
        /// success nor canceled, and only when the engine result is Ignore. Every other case
        /// returns before any UI work.
        /// </summary>
        protected override void OnCachePackageComplete(CachePackageCompleteEventArgs eventArgs)
        {
            base.OnCachePackageComplete(eventArgs);

            if (Burn.PlanAction == LaunchAction.Uninstall || Burn.Result.IsSuccessStatus(eventArgs.Status) || Burn.Result.IsCanceledStatus(eventArgs.Status) || eventArgs.Result != Result.Ignore)
                return;

            // The package lookup can yield null, which is treated as nothing to report.
            Package package = Burn.Packages[eventArgs.PackageId];
            if (package == null)
                return;

            // Vitality and the localized message are passed as arguments and the work is posted to
            // the UI. An entry is added only when none exists for the same component with the same
            // vitality. For example, two caching failures of one vital package produce a single
            // entry. New entries go to index 0, so the newest appears first.
            Context.BeginInvokeIfRequired((isVital, component) =>
            {
                if (!(ProgressViewModel).ErrorMessageItemCollection.Any(item => item.Component.IsMatch(component) && item.IsVital == isVital))
                    ProgressViewModel.ErrorMessageItemCollection.Insert(0, new ReportSectionErrorMessage()
                    {
                        Component = component,
                        IsVital = isVital,
                    });
            }, package.IsVital, LocalizationHelper.FormatLocalized(Resources.ErrorCachingPackage, package.DisplayName));
        }

        /// <summary>
        /// Canceling is enabled before the base handler runs, so the configuration phase starts
        /// cancelable.
        /// </summary>
        protected override void OnConfigurationBegin(EventArgs eventArgs)
        {
            EnableCanceling();
            base.OnConfigurationBegin(eventArgs);
        }

        /// <summary>
        /// The detect-begin event is set before this thread blocks on the view. Callers of
        /// WaitForDetectBegin are therefore released even while detection is still waiting for the
        /// window to load.
        /// </summary>
        protected override void OnDetectBegin(DetectBeginEventArgs eventArgs)
        {
            base.OnDetectBegin(eventArgs);
            m_DetectBeginEvent.Set();

            Logger.Log(LogLevel.Standard, @"[ViewModel] Waiting for view to be loaded");
            m_ViewLoadedEvent.WaitOne();
            Logger.Log(LogLevel.Standard, @"[ViewModel] View loaded");

            Context.InvokeIfRequired(() =>
            {
                PreparationViewModel.ProgressMessage = Resources.PreparationProgressDetectBegin;
            });
        }

        protected override void OnDetectComplete(DetectCompleteEventArgs eventArgs)
        {
            base.OnDetectComplete(eventArgs);
            Context.InvokeIfRequired(() =>
            {
                PreparationViewModel.ProgressMessage = Resources.PreparationProgressDetectComplete;
            });
        }

        /// <summary>
        /// Canceling is enabled first so that Cancel passes its IsCancelEnabled check. The other
        /// CanCancel conditions still apply, and CurrentPage must allow cancel for the request to
        /// go through.
        /// </summary>
        protected override void OnErrorElevate(ErrorEventArgs eventArgs)
        {
            base.OnErrorElevate(eventArgs);
            EnableCanceling();
            Context.InvokeIfRequired(() =>
            {
                Cancel(CurrentPage);
            });
        }

        /// <summary>
        /// Prompts at most once per package. There is no prompt when the package is unknown, was
        /// already prompted, or no applications are reported. The page's result defaults to Ok
        /// before it is shown.
        /// </summary>
        internal override void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs, ObservableCollection<string> applicationCollection)
        {
            base.OnExecuteFilesInUse(eventArgs, applicationCollection);
            Package package = Burn.Packages[eventArgs.PackageId];

            if (package == null || package.ExecutedFilesInUse)
                return;

            if (!applicationCollection.Any())
                return;

            EnableCanceling();

            Context.InvokeIfRequired((applications, packageName) =>
            {
                FilesInUseViewModel.Applications = applications;
                FilesInUseViewModel.ExecuteFilesInUseResult = Result.Ok;
                FilesInUseViewModel.HeaderMessage = LocalizationHelper.FormatLocalized(Resources.FilesInUsePackageMessage, packageName);
            }, applicationCollection, package.DisplayName);

            GoToPage(Page.FilesInUse);
            // The engine thread blocks until SetExecutedFilesInUse is called from the page.
            // Because the event is auto-reset, each signal releases exactly one wait. A signal
            // sent before this point is consumed by the next prompt.
            m_ExecutedFilesInUseEvent.WaitOne();

            // After the page signals, its result becomes the engine's answer. The package is
            // marked as prompted only if the user did not cancel, so a canceled prompt can appear
            // again. Progress is forced because a cancel request may still be pending.
            eventArgs.Result = FilesInUseViewModel.ExecuteFilesInUseResult;
            package.ExecutedFilesInUse = !Burn.Result.IsCanceledByUser;

            GoToPage(Page.Progress, forced: true);
        }

        /// <summary>
        /// Canceling is enabled before the base handler for every package. Unknown packages leave
        /// the progress text as it was.
        /// </summary>
        protected override void OnExecutePackageBegin(ExecutePackageBeginEventArgs eventArgs)
        {
            EnableCanceling();
            base.OnExecutePackageBegin(eventArgs);

            IApplicableItem applicableItem = GetApplicableItem(eventArgs.PackageId);
            if (applicableItem == null)
                return;

            Context.BeginInvokeIfRequired((itemName, description) =>
            {
                ProgressViewModel.CurrentApplicableItemProgressViewModel.CurrentItemName = itemName;
                ProgressViewModel.CurrentApplicableItemProgressViewModel.Description = description;
            }, applicableItem.FormattedDisplayName, GetActionDescription(applicableItem));
        }

        /// <summary>
        /// Reports nothing for canceled runs, or when the package status is success or canceled.
        /// Rollback items are skipped as well.
        /// </summary>
        protected override void OnExecutePackageComplete(ExecutePackageCompleteEventArgs eventArgs)
        {
            base.OnExecutePackageComplete(eventArgs);

            if (Burn.Result.IsCanceled || Burn.Result.IsCanceledStatus(eventArgs.Status) || Burn.Result.IsSuccessStatus(eventArgs.Status))
                return;

            // A failure the engine is told to ignore is listed as non-vital, and any other result
            // is listed as vital.
            bool isVital = eventArgs.Result != Result.Ignore;

            IApplicableItem applicableItem = GetApplicableItem(eventArgs.PackageId);
            if (applicableItem == null || applicableItem.IsRollback)
                return;

            // Same duplicate check and newest-first insertion as the caching failure.
            // Configuration packages use their own message template.
            Context.BeginInvokeIfRequired((isVital2, component) =>
            {
                if (!(ProgressViewModel).ErrorMessageItemCollection.Any(item => item.Component.IsMatch(component) && item.IsVital == isVital2))
                    ProgressViewModel.ErrorMessageItemCollection.Insert(0, new ReportSectionErrorMessage()
                    {
                        Component = component,
                        IsVital = isVital2
                    });
            }, isVital, LocalizationHelper.FormatLocalized(applicableItem.IsConfigurationPackage ? (Resources.ErrorExecutingConfigurationPackage) : (Resources.ErrorExecutingPackage), applicableItem.DisplayName));
        }

        protected override void OnInstallationQualificationBegin(EventArgs eventArgs)
        {
            EnableCanceling();
            base.OnInstallationQualificationBegin(eventArgs);
        }

        /// <summary>
        /// Shuts the UI down only when the base reports that the error cannot be continued past.
        /// </summary>
        protected override void OnInternalError(bool canContinue)
        {
            base.OnInternalError(canContinue);
            if (!canContinue)
            {
                Logger.Log(LogLevel.Error, @"[Internal Error] Shutting down BA");
                Shutdown();
            }
        }

        protected override void OnPlanBegin(PlanBeginEventArgs eventArgs)
        {
            base.OnPlanBegin(eventArgs);

            Context.InvokeIfRequired(() =>
            {
                PreparationViewModel.ProgressMessage = Resources.PreparationProgressPlanBegin;
            });
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs eventArgs)
        {
            base.OnPlanComplete(eventArgs);

            Context.InvokeIfRequired(() =>
            {
                PreparationViewModel.ProgressMessage = Resources.PreparationProgressPlanComplete;
            });
        }

        /// <summary>
        /// Nothing is done once the overall result is no longer success. Folders that resolved
        /// earlier payloads are tried first. If one of them works, the engine retries without
        /// prompting the user.
        /// </summary>
        protected override void OnResolveSource(ResolveSourceEventArgs eventArgs)
        {
            base.OnResolveSource(eventArgs);
            if (!Burn.Result.IsSuccess)
                return;

            var payload = GetPayload(eventArgs);
            if (payload == null)
                return;

            try
            {
                if (ResolveSourceFromResolvedSourceFolderSet(payload))
                {
                    eventArgs.Result = Result.Retry;
                    Logger.Log(LogLevel.Standard, @"[ResolveSource] Result: " + eventArgs.Result);
                    return;
                }

                // Canceling is enabled so the user can back out of the prompt. The prompt treats
                // the request as a container when PayloadId is empty.
                EnableCanceling();
                Context.InvokeIfRequired((payloadItem, isContainer) =>
                {
                    ResolveSourceViewModel.Initialize(payloadItem, isContainer);
                }, payload, string.IsNullOrEmpty(eventArgs.PayloadId));

                GoToPage(Page.ResolveSource);

                // Blocks the engine thread until SetSourceResolved is called. The Progress
                // navigation after it is forced in case a cancel request is pending.
                m_SourceResolvedEvent.WaitOne();

                GoToPage(Page.Progress, forced: true);

                eventArgs.Result = ResolveSourceViewModel.ResolveSourceResult;
                Logger.Log(LogLevel.Standard, @"[ResolveSource] Result: " + eventArgs.Result);

                // A local source is set only when the user chose Retry and supplied a folder. Any
                // other answer is passed back to the engine as it stands.
                if (ResolveSourceViewModel.ResolveSourceResult != Result.Retry || string.IsNullOrEmpty(ResolveSourceViewModel.ResolvedSourcePath))
                    return;

                // The folder is combined first with NameWithoutRoot. If no file exists there, it
                // is combined with Name. SetLocalSource receives the result whether or not that
                // file exists.
                string source = Path.GetFullPath(Path.Combine(ResolveSourceViewModel.ResolvedSourcePath, payload.NameWithoutRoot));
                if (!File.Exists(source))
                    source = Path.GetFullPath(Path.Combine(ResolveSourceViewModel.ResolvedSourcePath, payload.Name));

                Logger.Log(LogLevel.Standard, @"[ResolveSource] ResolvedSourcePath: " + source);
                Burn.SetLocalSource(eventArgs.PackageOrContainerId, eventArgs.PayloadId, source);

                // A folder is remembered for later payloads only when it actually contained the
                // file and was not already in the set, so the set holds no duplicates.
                if (!File.Exists(source) || ResolvedSourceFolderSet.Contains(ResolveSourceViewModel.ResolvedSourcePath))
                    return;
    
                Logger.Log(LogLevel.Standard, @"[ResolveSource] Adding to resolved source folder set: " + ResolveSourceViewModel.ResolvedSourcePath);
                ResolvedSourceFolderSet.Add(ResolveSourceViewModel.ResolvedSourcePath);
            }
            catch (PathTooLongException ex)
            {
                // An over-long combined path becomes a fatal install failure, and the engine gets
                // Error instead of a retry.
                Logger.LogError(@"[ResolveSource] Container: " + payload.ContainerId + @", Package: " + payload.PackageId + @", Payload: " + payload.PayloadId, ex);
                Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, LocalizationHelper.FormatLocalized(Resources.ResolveSourcePathTooLongError, ex.Message));
                eventArgs.Result = Result.Error;
            }
        }

        #endregion

        #region Window Event Handlers

        /// <summary>
        /// Closing is always cancelled here. The close button becomes a cancel request on the
        /// current page, and the window goes away only through Shutdown.
        /// </summary>
        private void OnViewClosing(object sender, CancelEventArgs eventArgs)
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Windows closing requested");
            eventArgs.Cancel = true;
            Cancel(CurrentPage);
        }

        /// <summary>
        /// Applies optional font and width overrides from UiResources once the window is
        /// initialized. Any exception, including a width that does not parse, is logged and
        /// recorded as a fatal install failure.
        /// </summary>
        private static void OnViewInitialized(object sender, EventArgs e)
        {
            try
            {
                Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
                var window = sender as Window;
                if (window == null)
                    return;

                if (!string.IsNullOrWhiteSpace(UiResources.FontFamily))
                {
                    var requested = new FontFamily(UiResources.FontFamily);
                    Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] FontFamily: Current: {0}, Requested: {1}", window.FontFamily, requested));
                    window.FontFamily = new FontFamily(UiResources.FontFamily);
                }

                if (!string.IsNullOrWhiteSpace(UiResources.WindowWidth))
                {
                    // The width is parsed with the invariant culture, so a value such as 650.5
                    // reads the same under any regional setting.
                    var width = Double.Parse(UiResources.WindowWidth, CultureInfo.InvariantCulture);
                    Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Width: Current: {0:G}, Requested: {1:G}", window.Width, width));
                    // The window is only widened, never narrowed. A default of 600 with a request
                    // of 500 keeps 600, and a request of 700 gives 700.
                    if (window.Width > width)
                    {
                        Logger.Log(LogLevel.Standard, @"[ViewModel] Default width is greater than requested width, ignoring request");
                        return;
                    }
                    window.Width = width;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(@"[ViewModel]", ex);
                Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, ex.Message);
            }
        }

        /// <summary>
        /// Closes the splash screen and releases OnDetectBegin, which has been waiting for the
        /// window.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs eventArgs)
        {
            Burn.CloseSplashScreen();
            m_ViewLoadedEvent.Set();
        }

        /// <summary>
        /// Lets the user drag the borderless window from any point on it.
        /// </summary>
        private void OnViewMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            BaView.DragMove();
        }

        #endregion

        #region Dispatcher Handlers

        /// <summary>
        /// The finally block moves the UI to the Finished page even if the base handler throws.
        /// Each step is wrapped on its own, so a failure to enable canceling does not prevent the
        /// navigation.
        /// </summary>
        protected override void OnUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            try
            {
                base.OnUnhandledException(sender, eventArgs);
            }
            finally
            {
                try
                {
                    EnableCanceling();
                }
                catch { }

                try
                {
                    GoToPage(Page.Finished);
                }
                catch { }
            }
        }

        /// <summary>
        /// Marking the exception handled keeps the dispatcher running. The failure is still
        /// recorded as a fatal install error so the bundle does not report success.
        /// </summary>
        protected virtual void OnUnhandledDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            Logger.LogError("[Dispatcher]", eventArgs.Exception);
            Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, eventArgs.Exception.Message);
        }

        #endregion

        #region General Methods

        /// <summary>
        /// The return page is chosen through GotoCancelConfirmationPage while the elevation-failure
        /// state is still set, and its navigation is forced past the pending request. Only then are
        /// the request flag and the elevation failure cleared.
        /// </summary>
        private void AbortCancel()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] User declined cancelation");
            GotoCancelConfirmationPage(RequestingPage);
            m_IsCancelRequestedEvent.Reset();
            Burn.ResetElevationFailed();
        }

        /// <summary>
        /// All conditions must hold. A null page, the Finished phase, a running animation, a
        /// pending or confirmed cancel, or a page that forbids it each make the result false.
        /// </summary>
        private bool CanCancel(PageViewModel pageViewModel)
        {
            return IsCancelEnabled
                   && pageViewModel != null
                   && Burn.Phase != BurnPhase.Finished
                   && !IsAnimating
                   && !IsCancelRequested
                   && !IsCanceled
                   && pageViewModel.CanCancel;
        }

        /// <summary>
        /// The request flag is set before the page is asked to cancel, so any repeated call during
        /// RequestCancel fails CanCancel and is only logged.
        /// </summary>
        private void Cancel(PageViewModel pageViewModel)
        {
            if (!CanCancel(pageViewModel))
            {
                Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Cancel requested on {0} page, cancelation is not permitted", pageViewModel == null ? Page.Undefined : pageViewModel.Id));
                return;
            }

            m_IsCancelRequestedEvent.Set();
            Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Cancel requested on {0} page", pageViewModel.Id));
            RequestingPage = pageViewModel;
            RequestingPage.RequestCancel();
        }

        private void Close(PageViewModel pageViewModel)
        {
            Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Close requested on {0} page, shutting down", (pageViewModel == null ? Page.Undefined : pageViewModel.Id)));
            Shutdown();
        }

        /// <summary>
        /// Checks whether the current token is in the Administrators role. Under UAC, a
        /// non-elevated administrator process reports false.
        /// </summary>
        private static bool CheckIfElevated()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();

            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Expects RequestingPage to have been set by Cancel. The canceled flag and
        /// IsCanceledByUser are set before navigating, so later handlers and CanCancel already see
        /// the cancelation. The chosen page then runs its own ConfirmCancel.
        /// </summary>
        internal void ConfirmCancel()
        {
            m_IsCanceledEvent.Set();
            Burn.Result.IsCanceledByUser = true;
            Logger.Log(LogLevel.Standard, @"[ViewModel] User canceled");
            TaskbarItemViewModel.ProgressState = TaskbarItemProgressState.Paused;

            PageViewModel cancelConfirmationPage = GotoCancelConfirmationPage(RequestingPage);
            cancelConfirmationPage.ConfirmCancel();
        }

        /// <summary>
        /// Releases WaitForRestartNowConfirmation, now and for every later call.
        /// </summary>
        public void ConfirmRestartNow()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] User confirmed restart");
            m_RestartNowEvent.Set();
        }

        /// <summary>
        /// Clears the flag and then asks WPF to requery commands so the Cancel button updates.
        /// </summary>
        private void DisableCanceling()
        {
            m_IsCancelEnabledEvent.Reset();
            Context.InvokeIfRequired(CommandManager.InvalidateRequerySuggested);
        }

        /// <summary>
        /// Disposes the five wait handles when called from Dispose. The thread-safe flags are left
        /// to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_DetectBeginEvent.Dispose();
                m_ViewLoadedEvent.Dispose();
                m_RestartNowEvent.Dispose();
                m_ExecutedFilesInUseEvent.Dispose();
                m_SourceResolvedEvent.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Mirror of DisableCanceling: sets the flag and requeries commands.
        /// </summary>
        private void EnableCanceling()
        {
            m_IsCancelEnabledEvent.Set();
            Context.InvokeIfRequired(CommandManager.InvalidateRequerySuggested);
        }

        /// <summary>
        /// Checks in priority order: a null item, a rollback, a configuration package, and then the
        /// package action. Minor and major upgrades share the upgrade text, and any unlisted action
        /// falls back to the install text.
        /// </summary>
        private static string GetActionDescription(IApplicableItem applicableItem)
        {
            if (applicableItem == null)
                return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionInstall);

            if (applicableItem.IsRollback)
                return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionRollback);

            if (applicableItem.IsConfigurationPackage)
                return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionApply);

            switch (applicableItem.Action)
            {
                case ActionState.MinorUpgrade:
                case ActionState.MajorUpgrade:
                    return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionUpgrade);
                case ActionState.Install:
                    return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionInstall);
                case ActionState.Repair:
                    return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionRepair);
                case ActionState.Uninstall:
                    return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionRemove);
                default:
                    return LocalizationHelper.FormatLocalized(Resources.ActionFormat, Resources.ActionInstall);
            }
        }

        /// <summary>
        /// Chooses the page to show after a cancel request is confirmed or aborted, defaulting to
        /// the requesting page. For example, a request from Progress during Apply after an
        /// elevation failure goes to Maintenance when the bundle is present, otherwise to Welcome.
        /// </summary>
        private PageViewModel GotoCancelConfirmationPage(PageViewModel requestingPage)
        {
            BurnPhase phase = Burn.Phase;
            PageViewModel cancelConfirmationPage = requestingPage;

            switch (phase)
            {
                case BurnPhase.Plan:
                    if (Burn.HasElevationFailed)
                        cancelConfirmationPage = Burn.IsBundlePresent ? MaintenanceViewModel : (PageViewModel)WelcomeViewModel;
                    break;
                // During Apply only a request from the Progress page is redirected. Requests from
                // any other page return to that page.
                case BurnPhase.Apply:
                    switch (requestingPage.Id)
                    {
                        case Page.Progress:
                            cancelConfirmationPage = ProgressViewModel;
                            if (Burn.HasElevationFailed)
                                cancelConfirmationPage = Burn.IsBundlePresent ? MaintenanceViewModel : (PageViewModel)WelcomeViewModel;
                            break;
                    }
                    break;
                case BurnPhase.Configure:
                    cancelConfirmationPage = ConfigurationViewModel;
                    break;
                case BurnPhase.InstallationQualify:
                    cancelConfirmationPage = InstallationQualificationViewModel;
                    break;
                case BurnPhase.Finished:
                    cancelConfirmationPage = FinishedViewModel;
                    break;
            }

            // Returning to Maintenance sets the plan action to Modify, and returning to Welcome
            // sets it to Install, so the next plan matches the page shown.
            switch (cancelConfirmationPage.Id)
            {
                case Page.Maintenance:
                    Burn.State.PlanAction = LaunchAction.Modify;
                    break;
                case Page.Welcome:
                    Burn.State.PlanAction = LaunchAction.Install;
                    break;
            }

            Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Cancel was requested on {0} page, phase is {1} (elevation failed: {2}), going to {3} page for action {4}", requestingPage.Id, phase, Burn.HasElevationFailed, cancelConfirmationPage.Id, Burn.PlanAction));
            // Forced so the pending cancel request does not block a return to Progress,
            // Configuration or InstallationQualification.
            GoToPage(cancelConfirmationPage.Id, forced: true);

            return cancelConfirmationPage;
        }

        /// <summary>
        /// Captures the handle at attach time and hooks the four window events that Uninitialize
        /// later removes.
        /// </summary>
        private void Initialize(Interfaces.IView view)
        {
            WindowHandle = view.Handle;
            view.Closing += OnViewClosing;
            view.Initialized += OnViewInitialized;
            view.Loaded += OnViewLoaded;
            view.MouseLeftButtonDown += OnViewMouseLeftButtonDown;
        }

        /// <summary>
        /// Unforced navigation, which SwitchToPage refuses for guarded pages while cancelation is
        /// requested.
        /// </summary>
        internal void GoToPage(Page page)
        {
            Context.InvokeIfRequired(() => SwitchToPage(page, forced: false));
        }

        private void GoToPage(Page page, bool forced)
        {
            Context.InvokeIfRequired(() => SwitchToPage(page, forced));
        }

        /// <summary>
        /// Sets the flag read through IsInstallRequested. Nothing in this class clears it.
        /// </summary>
        internal void RequestInstall()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Request install event set");
            m_IsInstallRequestedEvent.Set();
        }

        /// <summary>
        /// Called only when the Customize page is shown.
        /// </summary>
        private void RequestReplanning()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Request replanning event set");
            m_IsReplanningRequiredEvent.Set();
        }

        internal void ResetReplanningRequest()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Resetting replanning request");
            m_IsReplanningRequiredEvent.Reset();
        }

        /// <summary>
        /// Releases the engine thread blocked in OnExecuteFilesInUse.
        /// </summary>
        internal void SetExecutedFilesInUse()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] File in use event set");
            m_ExecutedFilesInUseEvent.Set();
        }

        /// <summary>
        /// Releases the engine thread blocked in OnResolveSource.
        /// </summary>
        internal void SetSourceResolved()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Source resolved event set");
            m_SourceResolvedEvent.Set();
        }

        /// <summary>
        /// Not guarded by a pending cancel request, unlike the Progress page.
        /// </summary>
        internal void ShowCancelPrompt()
        {
            GoToPage(Page.CancelPrompt);
        }

        /// <summary>
        /// Begins shutdown of the dispatcher that Context wraps.
        /// </summary>
        internal void Shutdown()
        {
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, @"[ViewModel] Shutting down BA user interface");
            Context.BeginDispatcherShutdown();
        }

        /// <summary>
        /// Blank names are ignored. A Win32Exception, raised when the file cannot be opened, is
        /// shown to the user. Any other exception is only logged.
        /// </summary>
        internal void StartProcess(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            try
            {
                Logger.Log(LogLevel.Standard, string.Format(@"[ViewModel] Starting process for file '{0}'", fileName));
                System.Diagnostics.Process.Start(fileName);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                Logger.LogError(string.Format(@"[ViewModel] Error opening file '{0}'", fileName), ex);
                MessageBox.Show(LocalizationHelper.FormatLocalized(Resources.ErrorOpeningFile, fileName), WindowTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format(@"[ViewModel] Failed to start process for file '{0}'", fileName), ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread through GoToPage. Configuration, Progress and
        /// InstallationQualification are refused while a cancel request is pending unless forced. A
        /// refused or unknown page returns before the flash and direction steps.
        /// </summary>
        private void SwitchToPage(Page page, bool forced)
        {
            switch (page)
            {
                case Page.Blocked:
                    CurrentPage = BlockedViewModel;
                    break;
                case Page.CancelPrompt:
                    CurrentPage = CancelPromptViewModel;
                    break;
                case Page.Configuration:
                    if (IsCancelRequested && !forced)
                    {
                        Logger.Log(LogLevel.Standard, @"[ViewModel] Refusing to go to Configuration page, because cancelation is requested");
                        return;
                    }
                    CurrentPage = ConfigurationViewModel;
                    break;

                case Page.Customize:
                    RequestReplanning();
                    CurrentPage = CustomizeViewModel;
                    break;
                case Page.FilesInUse:
                    CurrentPage = FilesInUseViewModel;
                    break;
                case Page.Finished:
                    // Entering Finished sets the Finished phase, which makes CanCancel false from
                    // then on.
                    Burn.State.Phase = BurnPhase.Finished;
                    CurrentPage = FinishedViewModel;
                    break;
                case Page.Welcome:
                    CurrentPage = WelcomeViewModel;
                    break;
                case Page.Maintenance:
                    CurrentPage = MaintenanceViewModel;
                    break;
                case Page.Preparation:
                    CurrentPage = PreparationViewModel;
                    break;
                case Page.Progress:
                    if (IsCancelRequested && !forced)
                    {
                        Logger.Log(LogLevel.Standard, @"[ViewModel] Refusing to go to Progress page, because cancelation is requested");
                        return;
                    }
                    CurrentPage = ProgressViewModel;
                    break;
                case Page.InstallationQualification:
                    if (IsCancelRequested && !forced)
                    {
                        Logger.Log(LogLevel.Standard, @"[ViewModel] Refusing to go to Installation Qualification page, because cancelation is requested");
                        return;
                    }
                    CurrentPage = InstallationQualificationViewModel;
                    break;
                case Page.RebootPrompt:
                    CurrentPage = RebootPromptViewModel;
                    break;
                case Page.ResolveSource:
                    CurrentPage = ResolveSourceViewModel;
                    break;
                default:
                    return;
            }

            // Flashes the window and clears the page's busy state on every successful switch, even
            // when the page did not change.
            WindowFlashHelper.Flash(BaView.Handle);
            CurrentPage.IsBusy = false;
            // Previous id 3 and current id 5 give Right, while 5 then 3, or equal ids, give Left.
            // With no previous page the result is Right, except for Blocked, which gives None.
            EnterDirection = PreviousPage == null || PreviousPage.Id < CurrentPage.Id ? ((PreviousPage != null) || (CurrentPage.Id != Page.Blocked) ? Direction.Right : Direction.None) : Direction.Left;
        }

        /// <summary>
        /// The window handle is cleared even when there is no view to unhook.
        /// </summary>
        private void Uninitialize(IView view)
        {
            WindowHandle = IntPtr.Zero;
            if (view == null)
                return;

            view.Closing -= OnViewClosing;
            view.Initialized -= OnViewInitialized;
            view.Loaded -= OnViewLoaded;
            view.MouseLeftButtonDown -= OnViewMouseLeftButtonDown;
        }

        /// <summary>
        /// Blocks until the first detect begins. Later calls return immediately.
        /// </summary>
        internal void WaitForDetectBegin()
        {
            m_DetectBeginEvent.WaitOne();
        }

        /// <summary>
        /// Blocks the calling thread until ConfirmRestartNow is called.
        /// </summary>
        internal void WaitForRestartNowConfirmation()
        {
            Logger.Log(LogLevel.Standard, @"[ViewModel] Waiting for user to confirm restart");
            m_RestartNowEvent.WaitOne();
        }

        #endregion
    }
}
