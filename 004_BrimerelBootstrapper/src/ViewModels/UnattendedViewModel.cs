using System.Collections.ObjectModel;
using System.IO;
using System.Threading;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.ViewModels
{
    /// <summary>
    /// Runs the setup without user input: detect, plan, apply, configuration, then qualification.
    /// Every path that ends the run sets m_SetupCompleteEvent, which WaitForSetupComplete blocks
    /// on.
    /// </summary>
    public sealed class UnattendedViewModel : BootstrapperApplicationViewModel
    {
        #region Fields

        /// <summary>
        /// The event is manual-reset and is never reset here. Once any end path sets it, the wait
        /// stays released.
        /// </summary>
        ManualResetEvent m_SetupCompleteEvent = new ManualResetEvent(false);

        #endregion

        #region Methods

        /// <summary>
        /// Disposes resources shared across the application.
        /// </summary>
        /// <param name="disposing">Flag showing if the class is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_SetupCompleteEvent.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.ApplyComplete" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnApplyComplete(ApplyCompleteEventArgs eventArgs)
        {
            base.OnApplyComplete(eventArgs);

            // When a restart is requested and not suppressed, the run ends here and configuration
            // and qualification do not run.
            if (Burn.Result.IsRestartRequested && !Burn.IsRestartSuppressed)
            {
                m_SetupCompleteEvent.Set();
            }
            else
            {
                ChromeleonBa.ConfigurationModel.Initialize();
                ChromeleonBa.ConfigurationModel.Run();
            }
        }

        /// <summary>
        /// Executes the <see cref="PostInstallStepModel.PostInstallationStepComplete"/> and <see cref="ConfigurationModel.PostInstallationSetComplete"/> and <see cref="InstallationQualificationModel.InstallationQualificationComplete"/> events.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnConfigurationComplete(PostInstallStepCompleteEventArgs eventArgs)
        {
            base.OnConfigurationComplete(eventArgs);

            // Qualification starts only after configuration completes, and its completion is what
            // ends a normal run.
            ChromeleonBa.InstallationQualificationModel.Initialize();
            ChromeleonBa.InstallationQualificationModel.Run();
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.DetectComplete" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnDetectComplete(DetectCompleteEventArgs eventArgs)
        {
            base.OnDetectComplete(eventArgs);

            // A failed detection or any blocking error ends the run before planning starts.
            if (!Burn.Result.IsSuccess || Burn.Blockers.HasErrors)
            {
                m_SetupCompleteEvent.Set();
            }
            else
            {
                Burn.Plan();
            }
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.Error" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnError(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs eventArgs)
        {
            base.OnError(eventArgs);

            // Errors are passed on to the embedding process, with no prompt shown.
            Burn.SendEmbeddedError(eventArgs.ErrorCode, eventArgs.ErrorMessage, eventArgs.UIHint);
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.ErrorElevate" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnErrorElevate(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs eventArgs)
        {
            base.OnErrorElevate(eventArgs);
            // A failed elevation is recorded as a user cancel, and the run ends.
            Burn.Result.IsCanceledByUser = true;
            m_SetupCompleteEvent.Set();
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.ExecuteFilesInUse" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        /// <param name="applicationCollection"></param>
        internal override void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs, ObservableCollection<string> applicationCollection)
        {
            base.OnExecuteFilesInUse(eventArgs, applicationCollection);

            Package package = Burn.Packages[eventArgs.PackageId];
            // Files-in-use is answered with Ok only the first time for each package. On later
            // calls, or for an unknown package, the result is left as the base set it.
            if (package == null || package.ExecutedFilesInUse)
            {
                return;
            }

            package.ExecutedFilesInUse = true;
            eventArgs.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Ok;
        }

        /// <summary>
        /// Event Manager for the <see cref="BootstrapperApplication.ExecuteProgress"/> event, which is fired while a package is applying.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnExecuteProgress(ExecuteProgressEventArgs eventArgs)
        {
            base.OnExecuteProgress(eventArgs);
            // Package and overall progress are passed on to the embedding process.
            Burn.SendEmbeddedProgress(eventArgs.ProgressPercentage, eventArgs.OverallPercentage);
        }

        /// <summary>
        /// Executes the <see cref="InstallationQualificationModel.InstallationQualificationComplete"/> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnInstallationQualificationComplete(InstallationQualificationCompleteEventArgs eventArgs)
        {
            base.OnInstallationQualificationComplete(eventArgs);
            m_SetupCompleteEvent.Set();
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.PlanComplete" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnPlanComplete(PlanCompleteEventArgs eventArgs)
        {
            base.OnPlanComplete(eventArgs);

            if (!Burn.Result.IsSuccess)
            {
                m_SetupCompleteEvent.Set();
            }
            else
            {
                // Apply is started with no owner window because nothing is shown in this mode.
                Burn.Apply(System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// Executes the <see cref="BootstrapperApplication.ResolveSource" /> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnResolveSource(ResolveSourceEventArgs eventArgs)
        {
            base.OnResolveSource(eventArgs);

            // After an earlier failure, sources are not resolved again.
            if (!Burn.Result.IsSuccess)
            {
                return;
            }

            BootstrapperApplicationData.ManifestPayloadItem payload = GetPayload(eventArgs);
            if (null == payload)
            {
                return;
            }

            try
            {
                // Retry is requested only when the payload was found under one of the resolved
                // source folders. Otherwise the result the base set is kept.
                eventArgs.Result = ResolveSourceFromResolvedSourceFolderSet(payload) ? Result.Retry : eventArgs.Result;
                Logger.Log(LogLevel.Standard, string.Format("[ResolveSource] Result: {0}", eventArgs.Result));
            }
            catch (PathTooLongException ex)
            {
                Logger.LogError(string.Format("[ResolveSource] Container: {0}, Package: {1}, Payload: {2}", payload.ContainerId, payload.PackageId, payload.PayloadId), ex);
                // A path that is too long ends the run with a fatal error, code 1603, and the
                // message names the failing path.
                Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, LocalizationHelper.FormatLocalized(Properties.Resources.ResolveSourcePathTooLongError, ex.Message));
                eventArgs.Result = Result.Error;
            }
        }

        /// <summary>
        /// Executes the <see cref="Dispatcher.UnhandledException"/> event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected override void OnUnhandledException(object sender, System.UnhandledExceptionEventArgs eventArgs)
        {
            try
            {
                // The wait is released before exiting. The process exits with 1603 even if the
                // base handler throws.
                base.OnUnhandledException(sender, eventArgs);
                m_SetupCompleteEvent.Set();
            }
            finally
            {
                // GIVE UP! do a hard exit after an unhandled exception.
                System.Environment.Exit(Constants.ERROR_INSTALL_FAILURE);
            }
        }

        /// <summary>
        /// Wait for the end of the Installation.
        /// </summary>
        public void WaitForSetupComplete()
        {
            // This waits with no timeout. It returns only after one of the end paths above has set
            // the event.
            m_SetupCompleteEvent.WaitOne();
        }

        #endregion
    }
}
