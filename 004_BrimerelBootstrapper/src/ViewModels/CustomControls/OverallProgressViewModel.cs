namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Shell;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Models;
    using Pages;
    using Utilities;
    using WpfHelper;

    /// <summary>
    /// Implements the ViewModel for the UI to display overall installation progress.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506: Avoid excessive class coupling", Justification = "Does not exceed arbitrary limit.")]
    public sealed class OverallProgressViewModel : ProgressItemViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// The overall bar is split into three phases. Burn execution fills 0 to 0.85,
        /// configuration starts at 0.85, and qualification fills 0.9 to 1.0. For example,
        /// ExecuteProgress at 50% gives 0.85 * 50 * 0.01 = 0.425.
        /// </summary>
        private const double ConfigurationBeginProgressValue = 0.85;
        /// <summary>
        /// Qualification fills the remaining 0.1 of the bar. For example, 40% qualification
        /// progress gives 0.9 + 0.1 * 40 * 0.01 = 0.94.
        /// </summary>
        private const double InstallationQualificationBeginProgressValue = 0.9;

        private bool m_Disposed;
        /// <summary>
        /// The taskbar state starts as Normal. Nothing in this class sets it back to Normal once it
        /// has become Error or Paused.
        /// </summary>
        private TaskbarItemProgressState m_ProgressState = TaskbarItemProgressState.Normal;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OverallProgressViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// Reference to the common logic view model for the presentation.
        /// </param>
        public OverallProgressViewModel(CommonUiViewModel commonUiViewModel) : base(commonUiViewModel)
        {
            // Page changes are watched so the bar can be forced to full on the Finished page.
            // Dispose removes this handler; without that, the common view model keeps this
            // instance alive and updating.
            this.CommonUiViewModel.PropertyChanged += this.OnCommonUiViewModelPropertyChanged;
            // The bar is made determinate from the start, on the UI context.
            this.CommonUiViewModel.Context.InvokeIfRequired(() => this.IsIndeterminate = false);

            // Subscribe to BA events
            ChromeleonBa.Burn.Bootstrapper.ApplyComplete += this.OnApplyComplete;
            // Burn and model events can arrive off the UI thread, so every handler posts its
            // update through the UI context. Each subscription here has a matching removal in
            // Dispose, and the two lists must be kept in step.
            ChromeleonBa.ConfigurationModel.ConfigurationBegin += this.OnConfigurationBegin;
            ChromeleonBa.ConfigurationModel.ConfigurationComplete += this.OnConfigurationComplete;
            ChromeleonBa.Burn.Bootstrapper.DetectComplete += this.OnDetectComplete;
            ChromeleonBa.Burn.Bootstrapper.Error += this.OnError;
            ChromeleonBa.Burn.Bootstrapper.ExecuteProgress += this.OnExecuteProgress;
            ChromeleonBa.Burn.Bootstrapper.ExecutePackageComplete += this.OnExecutePackageComplete;
            ChromeleonBa.Burn.Bootstrapper.PlanComplete += this.OnPlanComplete;
            ChromeleonBa.InstallationQualificationModel.QualificationBegin += this.OnInstallationQualificationBegin;
            ChromeleonBa.InstallationQualificationModel.QualificationComplete += this.OnInstallationQualificationComplete;
            ChromeleonBa.InstallationQualificationModel.QualificationProgress += this.OnInstallationQualificationProgress;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the state of the progress in the taskbar item of the window.
        /// </summary>
        public TaskbarItemProgressState ProgressState
        {
            get
            {
                return this.m_ProgressState;
            }
            set
            {
                // The equality guard means repeated reports of the same state raise a single
                // change notification.
                if (this.m_ProgressState != value)
                {
                    this.m_ProgressState = value;
                    this.OnPropertyChanged("ProgressState");
                }
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The flag is set before unsubscribing, so a second Dispose call does nothing here.
            // Only the disposing path unsubscribes.
            if (disposing && !this.m_Disposed)
            {
                this.m_Disposed = true;

                // Unsubscribe to UI events
                this.CommonUiViewModel.PropertyChanged -= this.OnCommonUiViewModelPropertyChanged;

                // Unsubscribe to BA events
                ChromeleonBa.Burn.Bootstrapper.ApplyComplete -= this.OnApplyComplete;
                ChromeleonBa.ConfigurationModel.ConfigurationBegin -= this.OnConfigurationBegin;
                ChromeleonBa.ConfigurationModel.ConfigurationComplete -= this.OnConfigurationComplete;
                ChromeleonBa.Burn.Bootstrapper.DetectComplete -= this.OnDetectComplete;
                ChromeleonBa.Burn.Bootstrapper.Error -= this.OnError;
                ChromeleonBa.Burn.Bootstrapper.ExecuteProgress -= this.OnExecuteProgress;
                ChromeleonBa.Burn.Bootstrapper.ExecutePackageComplete -= this.OnExecutePackageComplete;
                ChromeleonBa.Burn.Bootstrapper.PlanComplete -= this.OnPlanComplete;
                ChromeleonBa.InstallationQualificationModel.QualificationBegin -= this.OnInstallationQualificationBegin;
                ChromeleonBa.InstallationQualificationModel.QualificationComplete -= this.OnInstallationQualificationComplete;
                ChromeleonBa.InstallationQualificationModel.QualificationProgress -= this.OnInstallationQualificationProgress;
            }

            // The base class is called on every Dispose call, including repeated ones.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of any request by the BA.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnApplyComplete(object sender, ApplyCompleteEventArgs eventArgs)
        {
            // After a failed elevation, the apply status is not mapped to the taskbar. OnError
            // also skips Elevate errors, so neither of these handlers shows Error for an elevation
            // failure.
            if (!ChromeleonBa.Burn.HasElevationFailed)
            {
                // Result.None carries no user choice, so any status that is neither success nor
                // cancel maps to Error.
                this.CommonUiViewModel.Context.BeginInvokeIfRequired<int, Result>(this.UpdateStatus, eventArgs.Status, Result.None);
            }
        }

        /// <summary>
        /// Handles updates after observed change in CommonUiModel properties.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnCommonUiViewModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only the switch to the Finished page matters. It forces the bar to 1.0 wherever the
            // last phase left it.
            if ("CurrentPage".Equals(eventArgs.PropertyName) && this.CommonUiViewModel.CurrentPage.Is(Page.Finished))
            {
                this.CommonUiViewModel.Context.BeginInvokeIfRequired(() => this.ProgressValue = 1d);
            }
        }

        /// <summary>
        /// Updates the UI accordingly to reflect that the configuration model is about to start.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnConfigurationBegin(object sender, EventArgs eventArgs)
        {
            // The bar jumps to 0.85, which is the top of the Burn execution range.
            this.CommonUiViewModel.Context.BeginInvokeIfRequired(() => this.ProgressValue = ConfigurationBeginProgressValue);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of the configuration model.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnConfigurationComplete(object sender, PostInstallStepCompleteEventArgs eventArgs)
        {
            // Only the Error and Canceled states change the taskbar; any other state leaves it as
            // it is.
            this.CommonUiViewModel.Context.BeginInvokeIfRequired<PostInstallStepCompleteState>(this.UpdateStatus, eventArgs.State);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of the detection phase by the BA.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs eventArgs)
        {
            this.CommonUiViewModel.Context.BeginInvokeIfRequired<int, Result>(this.UpdateStatus, eventArgs.Status, Result.None);
        }

        /// <summary>
        /// Marks the progress as failed when an error other than an elevation error is reported by Burn.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnError(object sender, ErrorEventArgs eventArgs)
        {
            // Elevation errors are excluded here; that case is checked through HasElevationFailed
            // in OnApplyComplete.
            if (eventArgs.ErrorType != ErrorType.Elevate)
            {
                this.CommonUiViewModel.Context.BeginInvokeIfRequired(() => this.ProgressState = TaskbarItemProgressState.Error);
            }
        }

        /// <summary>
        /// Updates the progress showed on the UI according to the information from the BA events.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnExecuteProgress(object sender, ExecuteProgressEventArgs eventArgs)
        {
            // The percentage is computed here, on the calling thread, and passed to the UI context
            // as an argument. It is scaled from 0–100 to 0–0.85, so 100% lands at 0.85 and leaves
            // room for configuration and qualification.
            this.CommonUiViewModel.Context.BeginInvokeIfRequired(
                (double progress) => this.ProgressValue = progress,
                ConfigurationBeginProgressValue * eventArgs.OverallPercentage * 0.01d);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of a package.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs eventArgs)
        {
            // The package result is passed along so that a failure the user ignored can show as
            // Paused rather than Error.
            this.CommonUiViewModel.Context.BeginInvokeIfRequired<int, Result>(this.UpdateStatus, eventArgs.Status, eventArgs.Result);
        }

        /// <summary>
        /// Updates the UI accordingly to reflect that the installation qualification model is about to start.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnInstallationQualificationBegin(object sender, EventArgs eventArgs)
        {
            this.CommonUiViewModel.Context.BeginInvokeIfRequired(() => this.ProgressValue = InstallationQualificationBeginProgressValue);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of the installation
        /// qualification model.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnInstallationQualificationComplete(
            object sender,
            InstallationQualificationCompleteEventArgs eventArgs)
        {
            this.CommonUiViewModel.Context.BeginInvokeIfRequired(
                (PostInstallStepCompleteState status) =>
                    {
                        // The bar is set to full before the state is updated, so a failed
                        // qualification still shows a full bar, in the Error state.
                        ProgressValue = 1.0;
                        this.UpdateStatus(status);
                    },
                eventArgs.State);
        }

        /// <summary>
        /// Updates the progress showed on the UI according to the value sent by the installation
        /// qualification model.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnInstallationQualificationProgress(
            object sender,
            InstallationQualificationProgressEventArgs eventArgs)
        {
            // Both the progress value and the state are computed from the event arguments before
            // posting. For example, 100% gives 0.9 + 0.1 * 1 = 1.0.
            this.CommonUiViewModel.Context.BeginInvokeIfRequired(
                (double progress, PostInstallStepCompleteState status) =>
                    {
                        this.ProgressValue = progress;
                        this.UpdateStatus(status);
                    },
                InstallationQualificationBeginProgressValue + ((1d - InstallationQualificationBeginProgressValue) * eventArgs.ProgressPercentage * 0.01d),
                eventArgs.State);
        }

        /// <summary>
        /// Updates the UI according to the result status from the execution of the plan phase by the BA.
        /// </summary>
        /// <param name="sender">
        /// Contains the object that raised the event.
        /// </param>
        /// <param name="eventArgs">
        /// Event arguments for the event being raised.
        /// </param>
        private void OnPlanComplete(object sender, PlanCompleteEventArgs eventArgs)
        {
            this.CommonUiViewModel.Context.BeginInvokeIfRequired<int, Result>(this.UpdateStatus, eventArgs.Status, Result.None);
        }

        /// <summary>
        /// Updates the showed on the UI according to the result status sent by a request from the BA.
        /// </summary>
        /// <param name="status">
        /// The state of a requested operation.
        /// </param>
        /// <param name="result">
        /// The result of an operation.
        /// </param>
        private void UpdateStatus(int status, Result result)
        {
            // A success status leaves the current state untouched; an earlier Error or Paused is
            // not cleared.
            if (!ChromeleonBa.Burn.Result.IsSuccessStatus(status))
            {
                if (ChromeleonBa.Burn.Result.IsCanceledStatus(status))
                {
                    // Cancellation is shown as Paused, never as Error.
                    this.ProgressState = TaskbarItemProgressState.Paused;
                }
                else
                {
                    // A failure the user chose to ignore shows as Paused, but Error is sticky. For
                    // example, a state that is already Error stays Error even when the result is
                    // Ignore.
                    this.ProgressState = result == Result.Ignore && this.ProgressState != TaskbarItemProgressState.Error
                        ? TaskbarItemProgressState.Paused
                        : TaskbarItemProgressState.Error;
                }
            }
        }

        /// <summary>
        /// Updates the UI according to the status sent by the execution of operations.
        /// </summary>
        /// <param name="state">
        /// Complete status for the operation.
        /// </param>
        private void UpdateStatus(PostInstallStepCompleteState state)
        {
            // Any state other than Error or Canceled leaves the taskbar state unchanged.
            switch (state)
            {
                case PostInstallStepCompleteState.Error:
                    this.ProgressState = TaskbarItemProgressState.Error;
                    break;
                case PostInstallStepCompleteState.Canceled:
                    this.ProgressState = TaskbarItemProgressState.Paused;
                    break;
            }
        }

        #endregion Private Methods
    }
}
