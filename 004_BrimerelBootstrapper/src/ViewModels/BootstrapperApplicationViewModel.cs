/*
 * Connects the WiX Burn engine's callbacks to a WPF view model and holds the installer's default
 * policy for each phase. The constructor subscribes one private handler to every engine event.
 * Each handler logs, turns a neutral answer into Cancel once the user has cancelled, calls the
 * extension proxy and then a protected virtual hook, and turns any exception into an error result
 * through OnInternalError. All handlers share the static Burn model: phase, plan action, overall
 * result, packages, related bundles, selectable items and blockers. The engine's callbacks move
 * through Detect, Plan and Apply (cache, then execute); completing Apply schedules Configuration,
 * which in turn schedules Installation Qualification. Retry counters for caching live on each
 * package, and one lock keeps extension callbacks, which may show message boxes, from running at
 * the same time.
 */
namespace Brimerel.Bootstrapper.ViewModels
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.IO;
   using System.Linq;
   using System.Threading;

   using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

   using Brimerel.Bootstrapper.BootstrapperApplicationData;
   using Brimerel.Bootstrapper.Interfaces;
   using Brimerel.Bootstrapper.Models;
   using Brimerel.Bootstrapper.Properties;
   using Brimerel.Bootstrapper.Utilities;
   using Brimerel.Bootstrapper.Blocking;
   using Brimerel.Bootstrapper.CommandLineParsing;

   using PackageType = Brimerel.Bootstrapper.Interfaces.PackageType;
   using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

   /// <summary>
   /// Abstract base for the bundle's view model; derived classes change behaviour by overriding the
   /// protected or internal virtual hooks. Several base hooks hold real policy: retry counting,
   /// restart handling, package planning and post-install step scheduling. An override that does
   /// not call the base implementation replaces that policy, not just adds to it.
   /// </summary>
   public abstract class BootstrapperApplicationViewModel : WpfHelper.Mvvm.ViewModel
   {
      /// <summary>
      /// Seconds the engine callback thread sleeps after a Retry answer in OnCachePackageComplete
      /// or a TryAgain answer in OnCacheVerifyComplete, before control returns to the engine.
      /// </summary>
      private const int AcquireRetryIdleTimeSeconds = 2;

      /// <summary>
      /// Package retry cap, compared with &lt;= after the counter is incremented. Failure 1 gives
      /// count 1 and Retry, failure 2 gives count 2 and Retry, and failure 3 gives count 3, which
      /// is above 2 and decides Ignore or Abort. So a failing package is attempted three times in
      /// all.
      /// </summary>
      private const uint MaximumPackageCachingAttempts = 2;

      /// <summary>
      /// Payload verify retry cap, compared with &lt;= after the increment. Failures 1, 2 and 3
      /// answer TryAgain; the fourth consecutive failure answers Error for a vital package or
      /// Ignore for a non-vital one.
      /// </summary>
      private const uint MaximumPayloadCachingAttempts = 3;

      /// <summary>
      /// Keeps track of synchronization.
      /// </summary>
      private readonly object SynchronizationObject = new object();

      /// <summary>
      /// Phase counter. Typically executed twice, the first time it calculates the overall package size.
      /// <a href="http://wix.sourceforge.net/manual-wix3/WixUI_extensibility.htm"/>
      /// </summary>
      private int m_PlanPhaseCounter;

      /// <summary>
      /// Backing field for ResolvedSourceFolderSet; it stays null until the property getter first
      /// runs and is never assigned anywhere else in this class.
      /// </summary>
      private HashSet<string> m_ResolvedSourceFolderSet;

      /// <summary>
      /// Static shortcut to the shared Burn model. Every instance of this class, and every hook a
      /// derived class overrides, reads and writes the same phase, result and package state through
      /// it.
      /// </summary>
      internal static BurnModel Burn
      {
         get { return ChromeleonBa.Burn; }
      }

      /// <summary>
      /// Packages still expected to report ExecutePackageComplete. OnExecuteBegin sets it from the
      /// engine's PackageCount and every completion decrements it, so a value of zero or less marks
      /// the last package. That is the point where a deferred restart is turned into a real restart
      /// request.
      /// </summary>
      private long ExecutedPackagesCounter { get; set; }

      /// <summary>
      /// Id of the package that forced the restart before this resumed session. OnPlanBegin sets
      /// it, except for uninstall. PlanResume compares every planned package against it and empties
      /// it once the matching package has been planned.
      /// </summary>
      private string ForcedRestartPackage { get; set; }

      /// <summary>
      /// Shared logger used by all handlers; being static, it is also reachable from the static
      /// planning and restart helpers further down.
      /// </summary>
      protected static IBurnLogger Logger
      {
         get { return ChromeleonBa.Logger; }
      }

      /// <summary>
      /// Case-insensitive set of folders that ResolveSourceFromResolvedSourceFolderSet searches for
      /// payloads. Every read makes sure the bundle's original source folder is present, so folders
      /// added by callers sit alongside it. Example: adding "D:\Media" and then "d:\media" leaves a
      /// single entry because of OrdinalIgnoreCase.
      /// </summary>
      protected HashSet<string> ResolvedSourceFolderSet
      {
         get
         {
            // Created on first access with an ordinal, case-insensitive comparer, so folder paths
            // that differ only in letter case count as duplicates.
            m_ResolvedSourceFolderSet = m_ResolvedSourceFolderSet ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // ReSharper disable once InvertIf
            if (!string.IsNullOrWhiteSpace(Burn.BundleOriginalSourceFolder) && !m_ResolvedSourceFolderSet.Contains(Burn.BundleOriginalSourceFolder))
            {
               // Only a non-blank original source folder is added, so an empty folder variable
               // never becomes a search location.
               m_ResolvedSourceFolderSet.Add(Burn.BundleOriginalSourceFolder);
            }
            return m_ResolvedSourceFolderSet;
         }
      }

      /// <summary>
      /// Each constructed instance adds its own full set of subscriptions to the static engine
      /// events and never removes them here, so every engine event reaches every instance created.
      /// Handlers registered earlier in this list are not called earlier; Burn decides the order in
      /// which the events fire.
      /// </summary>
      protected BootstrapperApplicationViewModel()
      {
         // Routes exceptions that escape any thread to OnUnhandledException, which marks the
         // overall result as failed so the final outcome reflects the crash.
         AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
         Burn.Bootstrapper.ApplyBegin += OnApplyBegin;
         Burn.Bootstrapper.ApplyComplete += OnApplyComplete;
         Burn.Bootstrapper.ApplyPhaseCount += OnApplyPhaseCount;
         Burn.Bootstrapper.CacheAcquireBegin += OnCacheAcquireBegin;
         Burn.Bootstrapper.CacheAcquireComplete += OnCacheAcquireComplete;
         Burn.Bootstrapper.CacheAcquireProgress += OnCacheAcquireProgress;
         Burn.Bootstrapper.CacheBegin += OnCacheBegin;
         Burn.Bootstrapper.CacheComplete += OnCacheComplete;
         Burn.Bootstrapper.CachePackageBegin += OnCachePackageBegin;
         Burn.Bootstrapper.CachePackageComplete += OnCachePackageComplete;
         Burn.Bootstrapper.CacheVerifyBegin += OnCacheVerifyBegin;
         Burn.Bootstrapper.CacheVerifyComplete += OnCacheVerifyComplete;
         Burn.Bootstrapper.DetectBegin += OnDetectBegin;
         Burn.Bootstrapper.DetectCompatiblePackage += OnDetectCompatiblePackage;
         Burn.Bootstrapper.DetectComplete += OnDetectComplete;
         Burn.Bootstrapper.DetectForwardCompatibleBundle += OnDetectForwardCompatibleBundle;
         Burn.Bootstrapper.DetectMsiFeature += OnDetectMsiFeature;
         Burn.Bootstrapper.DetectPackageBegin += OnDetectPackageBegin;
         Burn.Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
         Burn.Bootstrapper.DetectPriorBundle += OnDetectPriorBundle;
         Burn.Bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
         Burn.Bootstrapper.DetectRelatedMsiPackage += OnDetectRelatedMsiPackage;
         Burn.Bootstrapper.DetectTargetMsiPackage += OnDetectTargetMsiPackage;
         Burn.Bootstrapper.DetectUpdate += OnDetectUpdate;
         Burn.Bootstrapper.DetectUpdateBegin += OnDetectUpdateBegin;
         Burn.Bootstrapper.DetectUpdateComplete += OnDetectUpdateComplete;
         Burn.Bootstrapper.Elevate += OnElevate;
         Burn.Bootstrapper.Error += OnError;
         Burn.Bootstrapper.ExecuteBegin += OnExecuteBegin;
         Burn.Bootstrapper.ExecuteComplete += OnExecuteComplete;
         Burn.Bootstrapper.ExecuteFilesInUse += OnExecuteFilesInUse;
         Burn.Bootstrapper.ExecuteMsiMessage += OnExecuteMsiMessage;
         Burn.Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
         Burn.Bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
         Burn.Bootstrapper.ExecutePatchTarget += OnExecutePatchTarget;
         Burn.Bootstrapper.ExecuteProgress += OnExecuteProgress;
         Burn.Bootstrapper.LaunchApprovedExeBegin += OnLaunchApprovedExeBegin;
         Burn.Bootstrapper.LaunchApprovedExeComplete += OnLaunchApprovedExeComplete;
         Burn.Bootstrapper.PlanBegin += OnPlanBegin;
         Burn.Bootstrapper.PlanCompatiblePackage += OnPlanCompatiblePackage;
         Burn.Bootstrapper.PlanComplete += OnPlanComplete;
         Burn.Bootstrapper.PlanMsiFeature += OnPlanMsiFeature;
         Burn.Bootstrapper.PlanPackageComplete += OnPlanPackageComplete;
         Burn.Bootstrapper.PlanPackageBegin += OnPlanPackageBegin;
         Burn.Bootstrapper.PlanRelatedBundle += OnPlanRelatedBundle;
         Burn.Bootstrapper.PlanTargetMsiPackage += OnPlanTargetMsiPackage;
         Burn.Bootstrapper.Progress += OnProgress;
         Burn.Bootstrapper.RegisterBegin += OnRegisterBegin;
         Burn.Bootstrapper.RegisterComplete += OnRegisterComplete;
         Burn.Bootstrapper.ResolveSource += OnResolveSource;
         Burn.Bootstrapper.RestartRequired += OnRestartRequired;
         Burn.Bootstrapper.Shutdown += OnShutdown;
         Burn.Bootstrapper.Startup += OnStartup;
         Burn.Bootstrapper.SystemShutdown += OnSystemShutdown;
         Burn.Bootstrapper.UnregisterBegin += OnUnregisterBegin;
         Burn.Bootstrapper.UnregisterComplete += OnUnregisterComplete;
      }

      /// <summary>
      /// Default Apply precondition check. When an install folder is defined it is sanitized and
      /// validated; free disk space is then checked. Either validator reports failure as a
      /// non-empty message, which becomes a fatal error and answers Error so the engine does not
      /// start caching or executing. A bad folder returns early, so the disk space check only runs
      /// on a folder that passed.
      /// </summary>
      protected virtual void OnApplyBegin(ApplyBeginEventArgs eventArgs)
      {
         // ReSharper disable once InvertIf
         if (Burn.IsInstallFolderDefined)
         {
            // The sanitized path is written back into Burn, so the later drive lookup in
            // ValidateAvailableSpaceForInstallFolderDrive and every package that reads the folder
            // use the cleaned value.
            Burn.InstallFolder = FolderValidator.SanitizePath(Burn.InstallFolder);
            Logger.Log(LogLevel.Standard, $"[InstallFolderValidation] Validating: {Burn.InstallFolder}");
            var installFolderValidationResult = FolderValidator.ValidateFolder(Burn.InstallFolder);
            // An empty or null string means the folder passed; any text is the failure reason and
            // is inserted into the localized PropertyValidationError message together with the
            // property name and value.
            if (!string.IsNullOrEmpty(installFolderValidationResult))
            {
               Logger.Log(LogLevel.Error, $"[InstallFolderValidation] Error, InstallFolder: {Burn.InstallFolder}, Reason: {installFolderValidationResult}");
               Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, LocalizationHelper.FormatLocalized(Resources.PropertyValidationError, "InstallFolder", Burn.InstallFolder, installFolderValidationResult));
               eventArgs.Result = Result.Error;
               return;
            }
         }

         // Runs even when no install folder is defined; in that case only the system drive is
         // checked, because ValidateAvailableSpaceForInstallFolderDrive returns at once.
         var diskSpaceValidationResult = ValidateAvailableFreeDriveSpace();
         if (!string.IsNullOrEmpty(diskSpaceValidationResult))
         {
            Logger.Log(LogLevel.Error, $"[DiskSpaceValidation] Error: {diskSpaceValidationResult}");
            Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, diskSpaceValidationResult);
            eventArgs.Result = Result.Error;
         }
      }

      /// <summary>
      /// Engine handler for ApplyBegin. It marks the Apply phase and clears any elevation failure
      /// left from an earlier attempt. For install and modify it persists selections, then resets
      /// per-phase package and related bundle state. Only after that do the extensions and the
      /// virtual hook run, so they can still veto Apply through eventArgs.Result.
      /// </summary>
      private void OnApplyBegin(object sender, ApplyBeginEventArgs eventArgs)
      {
         try
         {
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, "Apply Phase");
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.LogEvent($"[PlanAction: {Burn.PlanAction}, WixBundleAction: {Burn.BundleActionDescription}]");
            Burn.State.Phase = BurnPhase.Apply;
            // Clearing the flag here matters because OnApplyComplete stops early whenever it is
            // set; a stale flag would skip the post-install steps of this apply.
            Burn.ResetElevationFailed();

            // persist selectable item states for rollback and restart/resume
            if (Burn.PlanAction == LaunchAction.Install || Burn.PlanAction == LaunchAction.Modify)
            {
               // Persisting before any package runs lets OnPlanBegin reload exactly these
               // selections through Depersist after a restart or for a later repair.
               Burn.SelectableItems.Persist(Burn.Phase);
            }

            Logger.Log(LogLevel.Standard, "[Plan] Resetting packages");
            Burn.Packages.Reset(Burn.Phase);
            Logger.Log(LogLevel.Standard, "[Plan] Resetting related bundles");
            // Null entries are filtered out before Reset, and ToList copies the sequence so
            // List.ForEach can be used for the reset.
            ChromeleonBa.Burn.RelatedBundles.Where(value => value != null).ToList().ForEach(value => value.Reset(Burn.Phase));

            // The extension proxy runs before the hook, so the hook sees any Result the extensions
            // set and has the final say.
            BootstrapperApplicationExtensionProxy.Instance.OnApplyBegin(eventArgs);
            OnApplyBegin(eventArgs);
         }
         catch (Exception e)
         {
            // The exception becomes Result.Error on the event, so the engine stops Apply instead
            // of continuing with half-initialised state.
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Default handling at the end of Apply. It records the engine's status in the shared result,
      /// maps a requested restart to Result.Restart, decides whether Configuration runs, subscribes
      /// to its events and only then removes a command-line-suppressed restart. Because the
      /// Configuration decision comes before the suppression, DeterminePostInstallStepRunState
      /// still sees IsRestartRequested and skips Configuration even when the restart itself is
      /// suppressed.
      /// </summary>
      protected virtual void OnApplyComplete(ApplyCompleteEventArgs eventArgs)
      {
         // SetError receives the HRESULT and its text description, so a failing apply status
         // becomes the bundle's reported error.
         Burn.Result.SetError(eventArgs.Status, BurnResult.GetHResultDescription(eventArgs.Status));
         eventArgs.Result = Burn.Result.IsRestartRequested ? Result.Restart : Result.None;

         // Configuration is governed by the SkipConfiguration switch and the
         // RunConfigurationOnUninstall setting. Installation Qualification is not decided here but
         // in OnConfigurationComplete, so the two post-install steps run as a chain.
         DeterminePostInstallStepRunState(ChromeleonBa.ConfigurationModel, Burn.AdditionalCommandLine.SkipConfiguration, Burn.BundleConfiguration.RunConfigurationOnUninstall, "Configuration");
         Logger.Log(LogLevel.Standard, $"[Configuration] Requesting: {(ChromeleonBa.ConfigurationModel.Skip ? "Skip" : "Apply")}");
         // ConfigurationBegin and ConfigurationComplete only reach this class after an apply has
         // completed; OnConfigurationComplete and OnShutdown remove the subscriptions again.
         SubscribeToConfigurationEvents();

         // ReSharper disable once InvertIf
         if (eventArgs.Result == Result.Restart && Burn.IsRestartSuppressed)
         {
            Logger.Log(LogLevel.Standard, "Restart suppressed on command line, suppressing restart");
            eventArgs.Result = Result.None;
         }
      }

      /// <summary>
      /// Engine handler for ApplyComplete. It logs the restart state and the status in hexadecimal,
      /// then defers to the extensions and the virtual hook unless elevation has failed.
      /// </summary>
      private void OnApplyComplete(object sender, ApplyCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"Restart: {eventArgs.Restart}, Status: 0x{eventArgs.Status:x}");

            // After an elevation failure OnErrorElevate answered Ignore, so apply can still
            // complete. Returning here skips the hook, so no Configuration or Installation
            // Qualification is scheduled and eventArgs.Result keeps the engine's value.
            if (Burn.HasElevationFailed)
            {
               Logger.Log(LogLevel.Error, "Elevation failed, nothing left to do");
               return;
            }

            BootstrapperApplicationExtensionProxy.Instance.OnApplyComplete(eventArgs);
            OnApplyComplete(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Empty hook; the engine reports the number of apply phases through this event and the base
      /// class keeps no state from it.
      /// </summary>
      protected virtual void OnApplyPhaseCount(ApplyPhaseCountArgs eventArgs)
      {
      }

      private void OnApplyPhaseCount(object sender, ApplyPhaseCountArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnApplyPhaseCount(eventArgs);
            OnApplyPhaseCount(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnCacheAcquireBegin(CacheAcquireBeginEventArgs eventArgs)
      {
      }

      /// <summary>
      /// All cache handlers follow the same shape. CancelIfRequired first replaces a neutral answer
      /// with Cancel once the bundle is cancelled. The extension and the hook then run under
      /// SynchronizationObject, and an exception becomes Error through OnInternalError.
      /// </summary>
      private void OnCacheAcquireBegin(object sender, CacheAcquireBeginEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheAcquireBegin(eventArgs);
               OnCacheAcquireBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Only logs and never changes eventArgs.Result, so for acquisition failures the engine's own
      /// proposed answer stays in force.
      /// </summary>
      protected virtual void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs eventArgs)
      {
         // stop logging acquire begin/complete when status is successful, because they create a huge log file
         if (Burn.Result.IsSuccessStatus(eventArgs.Status) || Burn.Result.IsCanceledStatus(eventArgs.Status))
         {
            return;
         }
         Logger.LogEvent();
         Logger.Log(LogLevel.Standard, $"PackageOrContainer: {eventArgs.PackageOrContainerId}, Payload: {eventArgs.PayloadId}, Status: 0x{eventArgs.Status:x}");
      }

      private void OnCacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheAcquireComplete(eventArgs);
               OnCacheAcquireComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnCacheAcquireProgress(CacheAcquireProgressEventArgs eventArgs)
      {
      }

      private void OnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheAcquireProgress(eventArgs);
               OnCacheAcquireProgress(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnCacheBegin(CacheBeginEventArgs eventArgs)
      {
      }

      /// <summary>
      /// Engine handler for the start of the whole cache phase; it uses the same cancel, lock and
      /// error pattern as the per-package cache handlers.
      /// </summary>
      private void OnCacheBegin(object sender, CacheBeginEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheBegin(eventArgs);
               OnCacheBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Turns a failed cache phase into a fatal error for every action except uninstall; success
      /// and cancellation return silently. Example: during Install a failure status whose HRESULT
      /// has a description produces ErrorCacheCompleteWithMessage, and a blank description picks
      /// ErrorCacheComplete instead.
      /// </summary>
      protected virtual void OnCacheComplete(CacheCompleteEventArgs eventArgs)
      {
         if (Burn.PlanAction == LaunchAction.Uninstall || Burn.Result.IsSuccessStatus(eventArgs.Status) || Burn.Result.IsCanceledStatus(eventArgs.Status))
         {
            return;
         }
         Logger.LogEvent();

         var errorMessage = BurnResult.GetHResultDescription(eventArgs.Status);
         // The HRESULT description decides which resource template is used; the same description
         // string is passed to FormatLocalized in both cases.
         Burn.SetFatalError(eventArgs.Status, LocalizationHelper.FormatLocalized(string.IsNullOrWhiteSpace(errorMessage) ? Resources.ErrorCacheComplete : Resources.ErrorCacheCompleteWithMessage, errorMessage));
      }

      /// <summary>
      /// Unlike the other cache handlers, this one does not call CancelIfRequired, and an exception
      /// result is not written back to the event.
      /// </summary>
      private void OnCacheComplete(object sender, CacheCompleteEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheComplete(eventArgs);
               OnCacheComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnCachePackageBegin(CachePackageBeginEventArgs eventArgs)
      {
      }

      private void OnCachePackageBegin(object sender, CachePackageBeginEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCachePackageBegin(eventArgs);
               OnCachePackageBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Package-level cache retry policy, driven by counters stored on the package. An unknown id
      /// is only logged and the engine's Result stays. Success clears the counters. A failure
      /// increments PackageCachingAttempts, then answers Cancel, Retry, Ignore or Abort. Abort also
      /// sets a fatal error that names the package and, when available, the HRESULT description.
      /// </summary>
      protected virtual void OnCachePackageComplete(CachePackageCompleteEventArgs eventArgs)
      {
         var package = Burn.Packages[eventArgs.PackageId];

         if (package == null)
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[PackageCache] Package: {eventArgs.PackageId}, Status: 0x{eventArgs.Status:X}, Result: {eventArgs.Result}");
            return;
         }

         // The event header is logged only when something is worth reading: a failed status, or a
         // success that follows earlier package or payload retries.
         if (!Burn.Result.IsSuccessStatus(eventArgs.Status) || package.PackageCachingAttempts > 0 || package.PayloadCachingAttempts > 0)
         {
            Logger.LogEvent();
         }

         // Payload attempts are reset at every package completion, success or failure, so a
         // package retry gives OnCacheVerifyComplete a fresh budget of
         // MaximumPayloadCachingAttempts.
         if (package.PayloadCachingAttempts > 0)
         {
            Logger.Log(LogLevel.Standard, $"[PackageCache] Package: {eventArgs.PackageId}, resetting PayloadCachingAttempts: {package.PayloadCachingAttempts}");
            package.PayloadCachingAttempts = 0;
         }

         if (Burn.Result.IsSuccessStatus(eventArgs.Status))
         {
            if (package.PackageCachingAttempts != 0)
            {
               Logger.Log(LogLevel.Standard, $"[PackageCache] Package: {eventArgs.PackageId}, resetting PackageCachingAttempts: {package.PackageCachingAttempts}, PayloadCachingAttempts: {package.PayloadCachingAttempts}, Status: 0x{eventArgs.Status:x}");
               package.PackageCachingAttempts = 0;
            }
         }
         else
         {
            // The prefix increment sits inside the interpolated log string, so this log call is
            // also what counts the attempt; removing or moving it would stop the retry cap from
            // ever being reached.
            Logger.Log(LogLevel.Standard, $"[PackageCache] Package: {eventArgs.PackageId}, PackageCachingAttempts: {++package.PackageCachingAttempts} ({MaximumPackageCachingAttempts}), PayloadCachingAttempts: {package.PayloadCachingAttempts}, Status: 0x{eventArgs.Status:x}, Requested: {eventArgs.Result}");
            // A cancelled status is answered with Cancel regardless of the count, even though the
            // attempt was already counted on the line above.
            if (Burn.Result.IsCanceledStatus(eventArgs.Status))
            {
               eventArgs.Result = Result.Cancel;
               Logger.Log(LogLevel.Standard, $"[PackageCache] Result: {eventArgs.Result}");
            }
            else
            {
               // Example: the first failure leaves the counter at 1, which is <= 2, so the answer
               // is Retry. The third failure leaves it at 3, which falls through to the vital
               // check below.
               if (package.PackageCachingAttempts <= MaximumPackageCachingAttempts)
               {
                  eventArgs.Result = Result.Retry;
                  Logger.Log(LogLevel.Standard, $"[PackageCache] Retrying {package.PackageCachingAttempts} of {MaximumPackageCachingAttempts}, Result: {eventArgs.Result}");
               }
               else
               {
                  // After retries run out, a non-vital package is ignored so the bundle continues
                  // without it. A vital one aborts with a fatal error naming its DisplayName, and
                  // the message includes the HRESULT description when there is one.
                  if (!package.IsVital)
                  {
                     eventArgs.Result = Result.Ignore;
                     Logger.Log(LogLevel.Standard, $"[PackageCache] Package is not vital, Result: {eventArgs.Result}");
                  }
                  else
                  {
                     eventArgs.Result = Result.Abort;

                     var errorMessage = BurnResult.GetHResultDescription(eventArgs.Status);
                     Burn.SetFatalError(eventArgs.Status, string.IsNullOrWhiteSpace(errorMessage) ? LocalizationHelper.FormatLocalized(Resources.ErrorCachePackageComplete, package.DisplayName) : LocalizationHelper.FormatLocalized(Resources.ErrorCachePackageCompleteWithMessage, package.DisplayName, errorMessage));
                  }
               }
            }
         }
      }

      /// <summary>
      /// After the hook has decided, a Retry answer makes this engine callback thread sleep
      /// AcquireRetryIdleTimeSeconds before returning. The sleep happens outside the lock, so other
      /// callbacks are not held up while this thread waits.
      /// </summary>
      private void OnCachePackageComplete(object sender, CachePackageCompleteEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCachePackageComplete(eventArgs);
               OnCachePackageComplete(eventArgs);
            }

            // If the result is retry, sleep for a while.
            // ReSharper disable once InvertIf
            if (eventArgs.Result == Result.Retry)
            {
               Logger.Log(LogLevel.Standard, $"[PackageCache] Sleeping {AcquireRetryIdleTimeSeconds} seconds");
               Thread.Sleep(TimeSpan.FromSeconds(AcquireRetryIdleTimeSeconds));
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Empty hook for the start of payload verification; cancellation is still applied by the
      /// private handler below.
      /// </summary>
      protected virtual void OnCacheVerifyBegin(CacheVerifyBeginEventArgs eventArgs)
      {
      }

      private void OnCacheVerifyBegin(object sender, CacheVerifyBeginEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheVerifyBegin(eventArgs);
               OnCacheVerifyBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Payload verification retry policy. An empty or unknown package id is only logged. Success
      /// resets PayloadCachingAttempts. A failure increments it and answers TryAgain up to the cap,
      /// then Error for a vital package or Ignore otherwise. OnCachePackageComplete resets the same
      /// counter when the package completes.
      /// </summary>
      protected virtual void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs eventArgs)
      {
         // An empty PackageId skips the lookup entirely, so events for payloads that do not belong
         // to a package end up in the unknown-package branch.
         var package = string.IsNullOrEmpty(eventArgs.PackageId) ? null : Burn.Packages[eventArgs.PackageId];

         if (package == null)
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[CacheVerify] Unknown package: {eventArgs.PackageId}, Payload: {eventArgs.PayloadId}");
            return;
         }

         if (Burn.Result.IsSuccessStatus(eventArgs.Status))
         {
            if (package.PayloadCachingAttempts != 0)
            {
               Logger.LogEvent();
               Logger.Log(LogLevel.Standard, $"[CacheVerify] Package: {eventArgs.PackageId}, Payload: {eventArgs.PayloadId}, resetting PayloadCachingAttempts: {package.PayloadCachingAttempts}, Status: 0x{eventArgs.Status:x}, Requested: {eventArgs.Result}");
               package.PayloadCachingAttempts = 0;
            }
         }
         else
         {
            Logger.LogEvent();
            // As in OnCachePackageComplete, the prefix increment lives inside the log string, so
            // this line both logs and counts the attempt.
            Logger.Log(LogLevel.Standard, $"[CacheVerify] Package: {eventArgs.PackageId}, Payload: {eventArgs.PayloadId}, PayloadCachingAttempts: {++package.PayloadCachingAttempts} ({MaximumPayloadCachingAttempts}), Status: 0x{eventArgs.Status:x}, Requested: {eventArgs.Result}");

            // Example: with a cap of 3, consecutive failures 1 to 3 answer TryAgain; the fourth
            // gives a count of 4 and falls to the vital decision.
            if (package.PayloadCachingAttempts <= MaximumPayloadCachingAttempts)
            {
               eventArgs.Result = Result.TryAgain;
               Logger.Log(LogLevel.Standard, $"[CacheVerify] Retrying {package.PayloadCachingAttempts} of {MaximumPayloadCachingAttempts}, Result: {eventArgs.Result}");
            }
            else
            {
               eventArgs.Result = package.IsVital ? Result.Error : Result.Ignore;
               Logger.Log(LogLevel.Standard, $"[CacheVerify] Package is{(package.IsVital ? string.Empty : " not")} vital, Result: {eventArgs.Result}");
            }
         }
      }

      /// <summary>
      /// A TryAgain answer is delayed by the same idle time as package retries, and the sleep
      /// happens outside the lock for the same reason.
      /// </summary>
      private void OnCacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnCacheVerifyComplete(eventArgs);
               OnCacheVerifyComplete(eventArgs);
            }

            // ReSharper disable once InvertIf
            if (eventArgs.Result == Result.TryAgain)
            {
               Logger.Log(LogLevel.Standard, $"[CacheVerify] Sleeping {AcquireRetryIdleTimeSeconds} seconds");
               Thread.Sleep(TimeSpan.FromSeconds(AcquireRetryIdleTimeSeconds));
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnConfigurationBegin(EventArgs eventArgs)
      {
      }

      /// <summary>
      /// Handler for the Configuration model's begin event. It prints the phase banner, then
      /// unsubscribes itself before switching the phase, so a repeated begin notification is not
      /// handled twice. Unlike the engine handlers it does not call the extension proxy.
      /// </summary>
      private void OnConfigurationBegin(object sender, EventArgs eventArgs)
      {
         try
         {
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, "Configuration Phase");
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.LogEvent();

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               ChromeleonBa.ConfigurationModel.ConfigurationBegin -= OnConfigurationBegin;
               Burn.State.Phase = BurnPhase.Configure;
               OnConfigurationBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Default completion of Configuration: drops the configuration subscriptions, decides
      /// whether Installation Qualification runs and subscribes to its events. In this class this
      /// is the only place that schedules qualification, so an override that skips base never
      /// starts that step.
      /// </summary>
      protected virtual void OnConfigurationComplete(PostInstallStepCompleteEventArgs eventArgs)
      {
         UnsubscribeFromConfigurationEvents();

         // Uses the same skip rules as Configuration, with the SkipInstallationQualification
         // switch and the RunInstallationQualificationOnUninstall setting; a restart requested by
         // then or a failed apply result also skips it.
         DeterminePostInstallStepRunState(ChromeleonBa.InstallationQualificationModel, Burn.AdditionalCommandLine.SkipInstallationQualification, Burn.BundleConfiguration.RunInstallationQualificationOnUninstall, "Installation Qualification");
         Logger.Log(LogLevel.Standard, $"[InstallationQualification] Requesting: {(ChromeleonBa.InstallationQualificationModel.Skip ? "Skip" : "Apply")}");
         SubscribeToInstallationQualificationEvents();
      }

      /// <summary>
      /// Handler for the Configuration model's complete event. It logs the resulting state and runs
      /// the hook under the lock; exceptions are logged and recorded but not reported back to the
      /// model.
      /// </summary>
      private void OnConfigurationComplete(object sender, PostInstallStepCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[Configuration] Result: {eventArgs.State}");

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               OnConfigurationComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectBegin(DetectBeginEventArgs eventArgs)
      {
      }

      /// <summary>
      /// Engine handler for DetectBegin. It clears state left by an earlier detect run: ignorable
      /// blockers, per-phase package state and the whole related bundle list. The list is cleared
      /// rather than reset because OnDetectRelatedBundle adds every bundle the engine reports
      /// again.
      /// </summary>
      private void OnDetectBegin(object sender, DetectBeginEventArgs eventArgs)
      {
         try
         {
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, "Detection Phase");
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.LogEvent();

            Burn.State.Phase = BurnPhase.Detect;
            Logger.Log(LogLevel.Standard, "[Detect] Resetting blockers");
            // Only blockers marked ignorable are removed, so other blockers added before detection
            // survive a repeated detect.
            Burn.Blockers.RemoveIgnorableBlockers();
            Logger.Log(LogLevel.Standard, "[Detect] Resetting packages");
            Burn.Packages.Reset(Burn.Phase);
            Logger.Log(LogLevel.Standard, "[Detect] Resetting related bundles");
            Burn.RelatedBundles.Clear();

            BootstrapperApplicationExtensionProxy.Instance.OnDetectBegin(eventArgs);
            OnDetectBegin(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectCompatiblePackage(DetectCompatiblePackageEventArgs eventArgs)
      {
      }

      private void OnDetectCompatiblePackage(object sender, DetectCompatiblePackageEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectCompatiblePackage(eventArgs);
            OnDetectCompatiblePackage(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// On a failed detect, only a fatal error is recorded. On success, default selections are
      /// applied first and blocker detection runs after them, so it sees the defaulted selection
      /// state.
      /// </summary>
      protected virtual void OnDetectComplete(DetectCompleteEventArgs eventArgs)
      {
         // If Burn failed to detect, then go ahead and show an error. We can't do much else at this point.
         if (!Burn.Result.IsSuccessStatus(eventArgs.Status))
         {
            Burn.SetFatalError(eventArgs.Status, LocalizationHelper.FormatLocalized(Resources.DetectFailedMessage, BurnResult.GetHResultDescription(eventArgs.Status)));
            return;
         }

         SelectDefaultSelectableItems();
         BlockerDetector.Detect();
      }

      /// <summary>
      /// Passes false for canContinue and does not assign the returned Error to the event, since
      /// DetectComplete is only logged and handed on here.
      /// </summary>
      private void OnDetectComplete(object sender, DetectCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"Status: 0x{eventArgs.Status:x}");

            BootstrapperApplicationExtensionProxy.Instance.OnDetectComplete(eventArgs);
            OnDetectComplete(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, false);
         }
      }

      protected virtual void OnDetectForwardCompatibleBundle(DetectForwardCompatibleBundleEventArgs eventArgs)
      {
      }

      private void OnDetectForwardCompatibleBundle(object sender, DetectForwardCompatibleBundleEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectForwardCompatibleBundle(eventArgs);
            OnDetectForwardCompatibleBundle(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectMsiFeature(DetectMsiFeatureEventArgs eventArgs)
      {
      }

      private void OnDetectMsiFeature(object sender, DetectMsiFeatureEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectMsiFeature(eventArgs);
            OnDetectMsiFeature(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectPackageBegin(DetectPackageBeginEventArgs eventArgs)
      {
      }

      private void OnDetectPackageBegin(object sender, DetectPackageBeginEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectPackageBegin(eventArgs);
            OnDetectPackageBegin(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Records the engine's detected state on the matching package. An unknown id becomes a Fatal
      /// blocker. A package reported as not applicable gets an Error blocker naming it, while
      /// detection continues for the rest.
      /// </summary>
      protected virtual void OnDetectPackageComplete(DetectPackageCompleteEventArgs eventArgs)
      {
         Logger.LogEvent();

         var package = Burn.Packages[eventArgs.PackageId];
         // Logged before the null check, so a missing package still shows its id, with "n/a" and
         // PackageType.Unknown standing in for the missing data.
         Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId} ({(package == null ? "n/a" : package.DisplayName)}), PackageType: {(package == null ? PackageType.Unknown : package.PackageType)}, State: {eventArgs.State}");
         if (package == null)
         {
            Burn.Blockers.Add(Burn.Blockers.Create(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerPackageMissing, eventArgs.PackageId), false));
            return;
         }

         package.SetDetectedState(eventArgs.State);
         Logger.Log(LogLevel.Standard, $"Package: {package.Id}, State: {package.DetectedState}, Operation: {package.RelatedOperation}, InstallCondition: {package.IsInstallConditionTrue}, Permanent: {package.IsPermanent}, IsApplicable: {package.IsApplicable}, IsConfigurationPackage: {package.IsConfigurationPackage}");

         if (!package.IsApplicable)
         {
            Burn.Blockers.Add(Burn.Blockers.Create(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.BlockerPackageNotApplicable, package.DisplayName), false));
         }
      }

      private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectPackageComplete(eventArgs);
            OnDetectPackageComplete(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectPriorBundle(DetectPriorBundleEventArgs eventArgs)
      {
      }

      private void OnDetectPriorBundle(object sender, DetectPriorBundleEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectPriorBundle(eventArgs);
            OnDetectPriorBundle(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Every reported bundle is added to RelatedBundles first, which OnPlanRelatedBundle relies
      /// on for its lookup. During Install, an update or upgrade relation with the same version and
      /// no operation blocks the install. A downgrade always blocks. Repair switches the plan
      /// action to Repair, and remove switches it to Uninstall.
      /// </summary>
      protected virtual void OnDetectRelatedBundle(DetectRelatedBundleEventArgs eventArgs)
      {
         Burn.RelatedBundles.Add(new RelatedBundle(eventArgs));

         // Detect an already installed bundle with the same version
         // ReSharper disable once InvertIf
         if (Burn.PlanAction == LaunchAction.Install && (eventArgs.RelationType == RelationType.Update || eventArgs.RelationType == RelationType.Upgrade))
         {
            // Example: installing version 2.0 while 2.0 is already registered as an upgrade
            // relation with Operation None adds a BlockerBundleSameVersion blocker, answers Error
            // and skips the operation switch.
            if (eventArgs.Operation == RelatedOperation.None && Burn.BundleVersion.Equals(eventArgs.Version))
            {
               eventArgs.Result = Result.Error;
               Logger.Log(LogLevel.Error, "A bundle with the same version is already installed");
               Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.BlockerBundleSameVersion, eventArgs.BundleTag, eventArgs.Version, Burn.BundleName, Burn.BundleVersion), false));
               return;
            }
         }

         switch (eventArgs.Operation)
         {
            case RelatedOperation.Downgrade:
               eventArgs.Result = Result.Error;
               Logger.Log(LogLevel.Error, "A bundle with a higher version is already installed");
               Burn.Blockers.Add(new Blocker(BlockerSeverity.Error, LocalizationHelper.FormatLocalized(Resources.BlockerBundleDowngrade, eventArgs.BundleTag, eventArgs.Version, Burn.BundleName, Burn.BundleVersion), false));
               return;

            case RelatedOperation.Repair:
               // Changing the plan action here alters every later planning decision, including
               // PlanSelectable, PlanRepair and DeterminePostInstallStepRunState.
               Burn.State.PlanAction = LaunchAction.Repair;
               return;

            case RelatedOperation.Remove:
               Burn.State.PlanAction = LaunchAction.Uninstall;
               break;

            case RelatedOperation.Install:
               break;

            default:
               break;
         }
      }

      private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"ProductCode: {eventArgs.ProductCode}, BundleTag: {eventArgs.BundleTag}, Version: {eventArgs.Version}, PerMachine: {eventArgs.PerMachine}, RelationType: {eventArgs.RelationType}, Operation: {eventArgs.Operation}");

            BootstrapperApplicationExtensionProxy.Instance.OnDetectRelatedBundle(eventArgs);
            OnDetectRelatedBundle(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Stores the related MSI product on the package for later use. An unknown package id becomes
      /// a Fatal blocker and nothing is stored.
      /// </summary>
      protected virtual void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs)
      {
         var package = Burn.Packages[eventArgs.PackageId];
         Logger.LogEvent();
         Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId} ({(package == null ? "n/a" : package.DisplayName)}), Operation: {eventArgs.Operation} of ProductCode: {eventArgs.ProductCode}, Version: {eventArgs.Version}, PerMachine: {eventArgs.PerMachine}");
         if (package == null)
         {
            Burn.Blockers.Add(Burn.Blockers.Create(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerPackageMissing, eventArgs.PackageId), false));
            return;
         }
         package.AddRelatedMsiPackage(eventArgs);
      }

      private void OnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectRelatedMsiPackage(eventArgs);
            OnDetectRelatedMsiPackage(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Marks that at least one target product was detected for this package; an unknown id
      /// becomes a Fatal blocker, as in the other detect handlers.
      /// </summary>
      protected virtual void OnDetectTargetMsiPackage(DetectTargetMsiPackageEventArgs eventArgs)
      {
         Logger.LogEvent();
         Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, Target: {eventArgs.ProductCode}, PatchState: {eventArgs.State}");

         var package = Burn.Packages[eventArgs.PackageId];
         if (package == null)
         {
            Burn.Blockers.Add(Burn.Blockers.Create(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerPackageMissing, eventArgs.PackageId), false));
            return;
         }
         package.HasTargetMsi = true;
      }

      private void OnDetectTargetMsiPackage(object sender, DetectTargetMsiPackageEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectTargetMsiPackage(eventArgs);
            OnDetectTargetMsiPackage(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectUpdate(DetectUpdateEventArgs eventArgs)
      {
      }

      private void OnDetectUpdate(object sender, DetectUpdateEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectUpdate(eventArgs);
            OnDetectUpdate(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectUpdateBegin(DetectUpdateBeginEventArgs eventArgs)
      {
      }

      private void OnDetectUpdateBegin(object sender, DetectUpdateBeginEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectUpdateBegin(eventArgs);
            OnDetectUpdateBegin(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnDetectUpdateComplete(DetectUpdateCompleteEventArgs eventArgs)
      {
      }

      private void OnDetectUpdateComplete(object sender, DetectUpdateCompleteEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnDetectUpdateComplete(eventArgs);
            OnDetectUpdateComplete(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnElevate(ElevateEventArgs eventArgs)
      {
      }

      private void OnElevate(object sender, ElevateEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnElevate(eventArgs);
               OnElevate(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Routes engine errors by type. Elevation and HTTP authentication errors go to their hooks
      /// and return. Exe and MSI errors go to the item-level hooks only when the package id
      /// resolves. Apply errors, unresolved items and unknown types fall through to a fatal error
      /// with the engine's message and an Error answer.
      /// </summary>
      protected virtual void OnError(ErrorEventArgs eventArgs)
      {
         // An empty package id skips the lookup; an unknown id gets an error log line from
         // GetApplicableItem and leaves the item null.
         var applicableItem = string.IsNullOrEmpty(eventArgs.PackageId) ? null : GetApplicableItem(eventArgs.PackageId);
         switch (eventArgs.ErrorType)
         {
            case ErrorType.Apply:
               // Uses break rather than return, so after OnErrorApply the fatal error and
               // Result.Error below always follow and overwrite any Result the hook set.
               OnErrorApply(eventArgs);
               break;

            case ErrorType.Elevate:
               OnErrorElevate(eventArgs);
               return;

            case ErrorType.ExePackage:
               if (applicableItem != null)
               {
                  OnErrorExePackage(applicableItem, eventArgs);
                  return;
               }
               break;

            case ErrorType.HttpProxyAuthentication:
               OnErrorHttpProxyAuthentication(eventArgs);
               return;

            case ErrorType.HttpServerAuthentication:
               OnErrorHttpServerAuthentication(eventArgs);
               return;

            case ErrorType.WindowsInstaller:
               if (applicableItem != null)
               {
                  OnErrorWindowsInstaller(applicableItem, eventArgs);
                  return;
               }
               break;

            default:
               Logger.Log(LogLevel.Error, $"[Error] Unknown ErrorType: {eventArgs.ErrorType}");
               break;
         }

         // The bundle-wide fatal error uses ERROR_INSTALL_FAILURE and the engine's message text,
         // not the engine's own error code.
         Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, eventArgs.ErrorMessage);
         eventArgs.Result = Result.Error;
      }

      /// <summary>
      /// Engine handler for Error. It logs every field of the error, runs the extensions and the
      /// hook under the lock, and then logs the final Result that will go back to the engine.
      /// </summary>
      private void OnError(object sender, ErrorEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Error, $"[Error] Package: {eventArgs.PackageId}, ErrorType: {eventArgs.ErrorType}, ErrorCode: 0x{eventArgs.ErrorCode:x}, Message: {eventArgs.ErrorMessage}, UIHint: {eventArgs.UIHint}");

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnError(eventArgs);
               OnError(eventArgs);
            }
            Logger.Log(LogLevel.Standard, $"[Error] Result: {eventArgs.Result}");
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnErrorApply(ErrorEventArgs eventArgs)
      {
      }

      /// <summary>
      /// An elevation error is recorded but answered with Ignore. OnApplyComplete later sees the
      /// flag and stops before scheduling the post-install steps.
      /// </summary>
      protected virtual void OnErrorElevate(ErrorEventArgs eventArgs)
      {
         Burn.SetElevationFailed();
         eventArgs.Result = Result.Ignore;
      }

      /// <summary>
      /// The error is stored on the item's own result, not the bundle result, and the answer is
      /// Error.
      /// </summary>
      internal virtual void OnErrorExePackage(IApplicableItem applicableItem, ErrorEventArgs eventArgs)
      {
         applicableItem.Result.SetError(eventArgs.ErrorCode, eventArgs.ErrorMessage);
         eventArgs.Result = Result.Error;
      }

      protected virtual void OnErrorHttpProxyAuthentication(ErrorEventArgs eventArgs)
      {
         eventArgs.Result = Result.Error;
      }

      protected virtual void OnErrorHttpServerAuthentication(ErrorEventArgs eventArgs)
      {
         eventArgs.Result = Result.Error;
      }

      internal virtual void OnErrorWindowsInstaller(IApplicableItem applicableItem, ErrorEventArgs eventArgs)
      {
         // A zero error code would read as success, so it is replaced with ERROR_INSTALL_FAILURE
         // before it is stored on the item. A non-zero code is stored as received.
         applicableItem.Result.SetError(eventArgs.ErrorCode == 0 ? Constants.ERROR_INSTALL_FAILURE : eventArgs.ErrorCode, eventArgs.ErrorMessage);
         eventArgs.Result = Result.Error;
      }

      protected virtual void OnExecuteBegin(ExecuteBeginEventArgs eventArgs)
      {
         // Prepares the package status log before the first package runs;
         // ProcessPackageCompleteResult then adds each package that completes successfully.
         PackageStatusLogger.Initialize();
      }

      private void OnExecuteBegin(object sender, ExecuteBeginEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"[Execute] PackageCount: {eventArgs.PackageCount}");
            // The counter is set before the extensions and the hook run, so it matches the
            // engine's PackageCount even if one of them throws.
            ExecutedPackagesCounter = eventArgs.PackageCount;

            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecuteBegin(eventArgs);
               OnExecuteBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnExecuteComplete(ExecuteCompleteEventArgs eventArgs)
      {
      }

      private void OnExecuteComplete(object sender, ExecuteCompleteEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecuteComplete(eventArgs);
               OnExecuteComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Default files-in-use policy. It keeps a Cancel answer. It answers Ok when the bundle has
      /// already failed, during uninstall, or when no files are listed. It returns early for
      /// unknown packages and for packages already marked. It builds a de-duplicated list of names,
      /// answers Ignore when the bundle itself is among them, and otherwise hands the list to the
      /// internal overload.
      /// </summary>
      private void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs)
      {
         // Keep the cancellation
         if (eventArgs.Result == Result.Cancel)
         {
            return;
         }

         // Ignore near real-time file in use notifications, which are only applicable during install. During uninstall, a best-effort is made to close applications.
         // ReSharper disable once InvertIf
         if (!Burn.Result.IsSuccess || Burn.PlanAction == LaunchAction.Uninstall || !eventArgs.Files.Any())
         {
            eventArgs.Result = Result.Ok;
            return;
         }

         var package = Burn.Packages[eventArgs.PackageId];
         if (package == null || package.ExecutedFilesInUse)
         {
            return;
         }

         Logger.Log(LogLevel.Standard, $"[FilesInUse] Package: {eventArgs.PackageId}, Applications:");

         var applicationCollection = new ObservableCollection<string>();
         foreach (var application in eventArgs.Files)
         {
            long result;
            // Blank entries and entries that parse as a whole number are skipped, so only names
            // reach the list. Example: "1234" is dropped and "Tool.exe" is kept once, even if it
            // is reported twice.
            if (!string.IsNullOrWhiteSpace(application) && !long.TryParse(application, out result))
            {
               Logger.Log(LogLevel.Standard, $"[FilesInUse] Application: {application}");

               if (!applicationCollection.Contains(application))
               {
                  applicationCollection.Add(application);
               }
            }
         }

         // When every record was filtered out, eventArgs.Result is left exactly as it arrived.
         if (!applicationCollection.Any())
         {
            Logger.Log(LogLevel.Standard, $"[FilesInUse] Package: {eventArgs.PackageId}, no applications specified, Result: {eventArgs.Result}");
            return;
         }

         // Ask to close the bundle itself just once, and after that ignore these things.
         // ReSharper disable once InvertIf
         if (applicationCollection.Any(value => value.IndexOf(ChromeleonBa.Burn.BundleName, StringComparison.OrdinalIgnoreCase) >= 0))
         {
            eventArgs.Result = Result.Ignore;
            package.ExecutedFilesInUse = true;
            Logger.Log(LogLevel.Standard, $"[FilesInUse] Bundle is contained in application list, Result: {eventArgs.Result}");
            return;
         }

         // The base overload below is empty, so unless a derived class overrides it, Result keeps
         // whatever the engine or the extensions set.
         OnExecuteFilesInUse(eventArgs, applicationCollection);
      }

      internal virtual void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs, ObservableCollection<string> applicationCollection)
      {
      }

      /// <summary>
      /// Logs the raw records joined with "|" or "none", then logs the Result again after the
      /// extensions and the hook have run, so the log shows both what came in and what went back.
      /// </summary>
      private void OnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               Logger.LogEvent();
               Logger.Log(LogLevel.Standard, $"[FilesInUse] Package: {eventArgs.PackageId}, Records: {(eventArgs.Files.Any() ? string.Join("|", eventArgs.Files) : "none")}, Result: {eventArgs.Result}");

               BootstrapperApplicationExtensionProxy.Instance.OnExecuteFilesInUse(eventArgs);
               OnExecuteFilesInUse(eventArgs);

               Logger.Log(LogLevel.Standard, $"[FilesInUse] Package: {eventArgs.PackageId}, Result: {eventArgs.Result}");
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Only vital packages are examined. FatalExit and OutOfDiskSpace record
      /// ERROR_INSTALL_FAILURE with the message on the package and answer Abort, while Warning is
      /// only logged. Messages of other types, and any message from a non-vital or unknown package,
      /// leave Result unchanged.
      /// </summary>
      protected virtual void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs eventArgs)
      {
         // Log fatal, out of disk space and warning messages of a package that is vital
         var package = Burn.Packages[eventArgs.PackageId];
         // ReSharper disable once InvertIf
         if (package != null && package.Result.IsVital)
         {
            switch (eventArgs.MessageType)
            {
               case InstallMessage.FatalExit:
                  Logger.LogEvent();
                  Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, MessageType: {eventArgs.MessageType}, Message: {eventArgs.Message}");
                  package.Result.SetError(Constants.ERROR_INSTALL_FAILURE, eventArgs.Message);
                  eventArgs.Result = Result.Abort;
                  break;

               case InstallMessage.OutOfDiskSpace:
                  Logger.LogEvent();
                  Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, MessageType: {eventArgs.MessageType}, Message: {eventArgs.Message}");
                  package.Result.SetError(Constants.ERROR_INSTALL_FAILURE, eventArgs.Message);
                  eventArgs.Result = Result.Abort;
                  break;

               case InstallMessage.Warning:
                  Logger.LogEvent();
                  Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, MessageType:{eventArgs.MessageType}, Message: {eventArgs.Message}");
                  break;
            }
         }
      }

      private void OnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecuteMsiMessage(eventArgs);
               OnExecuteMsiMessage(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Marks an item as rolling back when the engine says it will not execute.
      /// ProcessPackageCompleteResult then skips its status, and the package-level restart
      /// suppression in OnExecutePackageComplete does not apply to it.
      /// </summary>
      protected virtual void OnExecutePackageBegin(ExecutePackageBeginEventArgs eventArgs)
      {
         var package = GetApplicableItem(eventArgs.PackageId);
         Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, PackageType: {(package == null ? PackageType.Unknown : package.PackageType)}, ShouldExecute: {eventArgs.ShouldExecute}, Result: {eventArgs.Result}");
         if (package != null)
         {
            package.IsRollback = !eventArgs.ShouldExecute;
         }
      }

      private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            eventArgs.Result = CancelIfRequired(eventArgs.Result);

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecutePackageBegin(eventArgs);
               OnExecutePackageBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Default handling when a package finishes. Vitality comes from the Result on entry. The
      /// status is recorded, then the restart answer is decided, a per-package suppression is
      /// applied, and a restart deferred until the last package is requested. Command-line
      /// suppression follows, which turns a forced restart into Suspend. Finally everything except
      /// Restart becomes None for a vital package or Ignore for a non-vital one.
      /// </summary>
      protected virtual void OnExecutePackageComplete(ExecutePackageCompleteEventArgs eventArgs)
      {
         // An incoming Ignore marks the package as non-vital; this flag decides both how a failure
         // is reported and the final answer below.
         var isVital = eventArgs.Result != Result.Ignore;
         var package = GetApplicableItem(eventArgs.PackageId);
         ProcessPackageCompleteResult(package, eventArgs.Status, isVital);

         // DetermineRestartBehavior also records the restart request on the shared result, so a
         // restart suppressed on the next lines still counts for IsRestartRequested.
         eventArgs.Result = DetermineRestartBehavior(eventArgs);
         // Ignores the package's restart policy if requested by configuration
         if (eventArgs.Result == Result.Restart && package != null && !package.IsRollback && package.ExtendedAttributes.SuppressImmediateRestart)
         {
            Logger.Log(LogLevel.Standard, $"[Execute] Package {eventArgs.PackageId} requires a restart, but package configuration suppresses it, deferring restart");
            eventArgs.Result = Result.None;
         }

         // Request the deferred restart once all packages have executed
         ExecutedPackagesCounter--;
         // Example: three packages, and the second needs a restart that its
         // SuppressImmediateRestart attribute defers. After the third completes the counter is 0,
         // so if the shared result reports a requested restart flagged as in the middle, a
         // RestartRequired decision is made again for this last package.
         if (ExecutedPackagesCounter <= 0 && Burn.Result.IsRestartRequested && Burn.Result.IsRestartInTheMiddle)
         {
            Logger.Log(LogLevel.Standard, $"[Execute] Package {eventArgs.PackageId} is the last executed package and a restart is deferred, requesting restart");
            eventArgs.Result = DetermineRestartBehavior(ApplyRestart.RestartRequired);
         }

         if (eventArgs.Result == Result.Restart && Burn.IsRestartSuppressed)
         {
            if (package != null && package.ExtendedAttributes.ForceImmediateRestart)
            {
               Logger.Log(LogLevel.Standard, $"[Execute] Package {eventArgs.PackageId} forces a restart, but restart is suppressed on the command line, suspending installation");
               // Suspend rather than None, because the package insists on an immediate restart
               // that the command line forbids; the early return keeps the final normalisation
               // from turning Suspend into None or Ignore.
               eventArgs.Result = Result.Suspend;
               return;
            }

            Logger.Log(LogLevel.Standard, $"[Execute] Package {eventArgs.PackageId} requires a restart, but restart is suppressed on the command line, suppressing restart");
            eventArgs.Result = Result.None;
         }

         // Any answer other than Restart is replaced here, so a non-vital package always goes back
         // to the engine with Ignore and a vital one with None.
         eventArgs.Result = eventArgs.Result == Result.Restart ? eventArgs.Result : (isVital ? Result.None : Result.Ignore);
      }

      /// <summary>
      /// Engine handler for ExecutePackageComplete. It logs the remaining package count before and
      /// after the hook, so the decrement done by OnExecutePackageComplete shows in the log.
      /// </summary>
      private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, Status: 0x{eventArgs.Status:x}, Restart: {eventArgs.Restart}, Result: {eventArgs.Result}, Packages: {ExecutedPackagesCounter}");

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecutePackageComplete(eventArgs);
               OnExecutePackageComplete(eventArgs);
            }
            Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, Result: {eventArgs.Result}, Packages: {ExecutedPackagesCounter}");
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnExecutePatchTarget(ExecutePatchTargetEventArgs eventArgs)
      {
      }

      private void OnExecutePatchTarget(object sender, ExecutePatchTargetEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"[Execute] Package: {eventArgs.PackageId}, TargetProductCode: {eventArgs.TargetProductCode}");

            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecutePatchTarget(eventArgs);
               OnExecutePatchTarget(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnExecuteProgress(ExecuteProgressEventArgs eventArgs)
      {
      }

      private void OnExecuteProgress(object sender, ExecuteProgressEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnExecuteProgress(eventArgs);
               OnExecuteProgress(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnInstallationQualificationBegin(EventArgs eventArgs)
      {
      }

      /// <summary>
      /// Handler for the qualification model's begin event. Like OnConfigurationBegin, it removes
      /// its own subscription before switching the phase to InstallationQualify and calling the
      /// hook.
      /// </summary>
      private void OnInstallationQualificationBegin(object sender, EventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, "Installation Qualification Phase");
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               ChromeleonBa.InstallationQualificationModel.QualificationBegin -= OnInstallationQualificationBegin;
               Burn.State.Phase = BurnPhase.InstallationQualify;
               OnInstallationQualificationBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Ends the post-install chain: drops the qualification subscriptions and marks the phase
      /// Finished. The always-restart switch requests a restart on completion here; OnShutdown also
      /// checks that the phase is Finished before requesting one itself.
      /// </summary>
      protected virtual void OnInstallationQualificationComplete(InstallationQualificationCompleteEventArgs eventArgs)
      {
         UnsubscribeFromInstallationQualificationEvents();
         Burn.State.Phase = BurnPhase.Finished;
         if (Burn.IsRestartAlwaysRequired)
         {
            Logger.Log(LogLevel.Standard, "[InstallationQualification] Always restart requested on command line, requesting restart");
            Burn.Result.RequestRestart(false);
         }
      }

      /// <summary>
      /// Logs the qualification result with its error and warning counts and the report location
      /// before running the hook under the lock.
      /// </summary>
      private void OnInstallationQualificationComplete(object sender, InstallationQualificationCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[InstallationQualification] Result: {eventArgs.State}, Errors: {eventArgs.NumberOfErrors}, Warnings: {eventArgs.NumberOfWarnings}, ReportUri: {eventArgs.ReportUri}");

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               OnInstallationQualificationComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnInstallationQualificationProgress(InstallationQualificationProgressEventArgs eventArgs)
      {
      }

      private void OnInstallationQualificationProgress(object sender, InstallationQualificationProgressEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               OnInstallationQualificationProgress(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnInternalError(bool canContinue)
      {
      }

      /// <summary>
      /// Central exception sink for every handler. Logging with the fatal error, and the virtual
      /// hook, each sit in their own try block, so a failure in either cannot escape into the
      /// engine callback. It always returns Error; some callers write that into eventArgs.Result
      /// and others discard it. canContinue is only passed on to the hook.
      /// </summary>
      private Result OnInternalError(Exception exception, bool canContinue)
      {
         try
         {
            Logger.LogError("[Internal Error]", exception);
            Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, exception.Message);
         }
         catch
         {
            // ignore
         }

         try
         {
            OnInternalError(canContinue);
         }
         catch
         {
            // ignore
         }
         return Result.Error;
      }

      protected virtual void OnLaunchApprovedExeBegin(LaunchApprovedExeBeginArgs eventArgs)
      {
      }

      private void OnLaunchApprovedExeBegin(object sender, LaunchApprovedExeBeginArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnLaunchApprovedExeBegin(eventArgs);
               OnLaunchApprovedExeBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnLaunchApprovedExeComplete(LaunchApprovedExeCompleteArgs eventArgs)
      {
      }

      private void OnLaunchApprovedExeComplete(object sender, LaunchApprovedExeCompleteArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnLaunchApprovedExeComplete(eventArgs);
               OnLaunchApprovedExeComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Prepares selections before packages are planned. Layout is rejected as a fatal error. A
      /// resumed session reloads persisted selections and, except for uninstall, remembers which
      /// package forced the restart. Repair reloads the selections of the last run. Any other
      /// action applies the response file only on this instance's first plan run. The resulting
      /// states are always logged.
      /// </summary>
      protected virtual void OnPlanBegin(PlanBeginEventArgs eventArgs)
      {
         if (Burn.PlanAction == LaunchAction.Layout)
         {
            Logger.Log(LogLevel.Error, $"[Plan] Unexpected plan action: {Burn.PlanAction}");
            Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, Resources.ErrorActionLayout);
            eventArgs.Result = Result.Error;
            return;
         }

         if (Burn.IsResumingFromRestart)
         {
            Logger.Log(LogLevel.Standard, "[Plan] Session was resumed after restart, reloading persisted selectable item states from before restart");
            // Reloads the selections OnApplyBegin persisted before the restart, so the resumed
            // plan matches what was being applied.
            Burn.SelectableItems.Depersist(Burn.Phase);

            if (Burn.PlanAction != LaunchAction.Uninstall)
            {
               Logger.Log(LogLevel.Standard, $"[Plan] Restart was initiated by: {(Burn.IsResumeUnexpected ? "an unexpected system restart" : Burn.BundleForcedRestartPackage)}");
               // Stored for PlanResume, which uses it to skip packages already applied before the
               // restart.
               ForcedRestartPackage = Burn.BundleForcedRestartPackage;
            }
         }
         else if (Burn.PlanAction == LaunchAction.Repair)
         {
            Logger.Log(LogLevel.Standard, "[Plan] Reloading persisted selectable item states from last run");
            Burn.SelectableItems.Depersist(Burn.Phase);
         }
         else
         {
            // Post-increment compares the old value. The first call sees 0 and applies the
            // response file, and the counter becomes 1. Later plan runs in the same process keep
            // any selection changes made since.
            if (m_PlanPhaseCounter++ == 0)
            {
               UpdateSelectableItemsFromResponseFile();
            }
         }
         Burn.SelectableItems.Log("[Plan] Selectable item states");
      }

      /// <summary>
      /// Engine handler for PlanBegin. It shows the BaBundleAction variable in the banner, switches
      /// to the Plan phase and resets per-phase package and related bundle state before the
      /// extensions and the hook run.
      /// </summary>
      private void OnPlanBegin(object sender, PlanBeginEventArgs eventArgs)
      {
         try
         {
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, $"Plan Phase {Burn.Variables.GetString("BaBundleAction")}");
            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.LogEvent($"[PlanAction: {Burn.PlanAction}, WixBundleAction: {Burn.BundleActionDescription}]");

            Burn.State.Phase = BurnPhase.Plan;
            Logger.Log(LogLevel.Standard, "[Plan] Resetting packages");
            Burn.Packages.Reset(Burn.Phase);
            Logger.Log(LogLevel.Standard, "[Plan] Resetting related bundles");
            ChromeleonBa.Burn.RelatedBundles.Where(value => value != null).ToList().ForEach(value => value.Reset(Burn.Phase));

            BootstrapperApplicationExtensionProxy.Instance.OnPlanBegin(eventArgs);
            OnPlanBegin(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnPlanCompatiblePackage(PlanCompatiblePackageEventArgs eventArgs)
      {
      }

      private void OnPlanCompatiblePackage(object sender, PlanCompatiblePackageEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, Default requests:{eventArgs.State}");

            BootstrapperApplicationExtensionProxy.Instance.OnPlanCompatiblePackage(eventArgs);
            OnPlanCompatiblePackage(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// A failed plan status, other than cancellation, becomes a fatal error using the
      /// PlanFailedMessage template with the HRESULT description.
      /// </summary>
      protected virtual void OnPlanComplete(PlanCompleteEventArgs eventArgs)
      {
         if (Burn.Result.IsSuccessStatus(eventArgs.Status) || Burn.Result.IsCanceledStatus(eventArgs.Status))
         {
            return;
         }
         Burn.SetFatalError(eventArgs.Status, LocalizationHelper.FormatLocalized(Resources.PlanFailedMessage, BurnResult.GetHResultDescription(eventArgs.Status)));
      }

      /// <summary>
      /// As with DetectComplete, the handler passes false for canContinue and does not write an
      /// error result back to the event.
      /// </summary>
      private void OnPlanComplete(object sender, PlanCompleteEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"Status: 0x{eventArgs.Status:x}");

            BootstrapperApplicationExtensionProxy.Instance.OnPlanComplete(eventArgs);
            OnPlanComplete(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, false);
         }
      }

      protected virtual void OnPlanMsiFeature(PlanMsiFeatureEventArgs eventArgs)
      {
      }

      private void OnPlanMsiFeature(object sender, PlanMsiFeatureEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, Feature: {eventArgs.FeatureId}, Default requests: {eventArgs.State}");

            BootstrapperApplicationExtensionProxy.Instance.OnPlanMsiFeature(eventArgs);
            OnPlanMsiFeature(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Runs each package through a fixed chain: Selectable, Downgrade, Repair, Resume,
      /// Configuration. Every step starts from eventArgs.State as the previous step left it, so
      /// later steps win. Example: during Install a selected package gets Present from
      /// PlanSelectable, but in a resumed session PlanResume may turn that into None.
      /// </summary>
      protected virtual void OnPlanPackageBegin(PlanPackageBeginEventArgs eventArgs)
      {
         // An unknown id is only logged, and the engine's default request stays untouched.
         var package = Burn.Packages[eventArgs.PackageId];
         Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, Default requests: {eventArgs.State}");
         if (package == null)
         {
            Logger.Log(LogLevel.Error, "Could not find package");
            return;
         }
         package.PlannedState = eventArgs.State;
         // PlannedState briefly holds the engine's default request, so the log lines of the
         // individual steps can show default versus requested.
         Logger.Log(LogLevel.Standard, $"Package: {package.Id}, State: {package.DetectedState}, Permanent: {package.IsPermanent}, InstallCondition: {package.IsInstallConditionTrue}, Downgrade: {package.IsDowngradeDetected}, Selectable: {package.IsSelectable}, Selected: {package.IsSelectable && package.IsSelected}");

         // Logic starts here
         eventArgs.State = PlanSelectable(package, eventArgs);
         LogPackagePlanning("Selectable", package, eventArgs);

         eventArgs.State = PlanDowngrade(package, eventArgs);
         LogPackagePlanning("Downgrade", package, eventArgs);

         eventArgs.State = PlanRepair(package, eventArgs);
         LogPackagePlanning("Repair", package, eventArgs);

         eventArgs.State = PlanResume(package, eventArgs);
         LogPackagePlanning("Resume", package, eventArgs);

         eventArgs.State = PlanConfiguration(package, eventArgs);
         LogPackagePlanning("Configuration", package, eventArgs);

         // Provide trace while planning
         Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, State: {package.DetectedState}, Default requests: {package.PlannedState}, Requesting: {eventArgs.State}, Result: {eventArgs.Result}");

         // Planner modification stays persistent for execution and logging purpose
         package.PlannedState = eventArgs.State;
      }

      private void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            BootstrapperApplicationExtensionProxy.Instance.OnPlanPackageBegin(eventArgs);
            OnPlanPackageBegin(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// The engine's final plan overwrites PlannedState with the request it accepted and records
      /// the execute and rollback actions, which later execution steps can read.
      /// </summary>
      protected virtual void OnPlanPackageComplete(PlanPackageCompleteEventArgs eventArgs)
      {
         var package = Burn.Packages[eventArgs.PackageId];
         // ReSharper disable once InvertIf
         if (package != null)
         {
            package.PlannedState = eventArgs.Requested;
            package.Action = eventArgs.Execute;
            package.RollbackAction = eventArgs.Rollback;
         }
      }

      private void OnPlanPackageComplete(object sender, PlanPackageCompleteEventArgs eventArgs)
      {
         try
         {
            BootstrapperApplicationExtensionProxy.Instance.OnPlanPackageComplete(eventArgs);
            OnPlanPackageComplete(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Plans related bundles found by OnDetectRelatedBundle. During uninstall, a bundle with no
      /// operation that is not repairable is left alone. A related install is skipped when this
      /// bundle is newer. Example: this bundle 2.0 with a related 1.5 reported as Install gives
      /// RequestState.None.
      /// </summary>
      protected virtual void OnPlanRelatedBundle(PlanRelatedBundleEventArgs eventArgs)
      {
         // The lookup relies on OnDetectRelatedBundle having added every reported bundle; a bundle
         // the engine plans without having reported it only produces an error log line.
         var relatedBundle = ChromeleonBa.Burn.RelatedBundles.FirstOrDefault(value => value.IsMatch(eventArgs.BundleId));
         if (relatedBundle == null)
         {
            Logger.Log(LogLevel.Error, "Attempt to access unknown related bundle");
            return;
         }
         relatedBundle.PlannedState = eventArgs.State;

         switch (relatedBundle.RelatedOperation)
         {
            case RelatedOperation.None:
               if (!relatedBundle.IsRepairable && Burn.PlanAction == LaunchAction.Uninstall)
               {
                  eventArgs.State = RequestState.None;
               }
               break;

            case RelatedOperation.Install:
               if (Burn.BundleVersion > relatedBundle.Version)
               {
                  eventArgs.State = RequestState.None;
               }

               break;
         }

         Logger.Log(LogLevel.Standard, $"BundleId: {relatedBundle.Id} ({relatedBundle.DisplayName}), Default requests: {relatedBundle.PlannedState}, RelationType: {relatedBundle.RelationType}, Operation: {relatedBundle.RelatedOperation}, Requesting: {eventArgs.State}, Result: {eventArgs.Result}");
         // The final request is stored on the related bundle, replacing the engine default saved a
         // few lines earlier.
         relatedBundle.PlannedState = eventArgs.State;
      }

      private void OnPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"BundleId: {eventArgs.BundleId}, Default requests: {eventArgs.State}");

            BootstrapperApplicationExtensionProxy.Instance.OnPlanRelatedBundle(eventArgs);
            OnPlanRelatedBundle(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnPlanTargetMsiPackage(PlanTargetMsiPackageEventArgs eventArgs)
      {
      }

      private void OnPlanTargetMsiPackage(object sender, PlanTargetMsiPackageEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent($"[WixBundleAction: {Burn.BundleActionDescription}]");
            Logger.Log(LogLevel.Standard, $"Package: {eventArgs.PackageId}, Target: {eventArgs.ProductCode}, PatchState: {eventArgs.State}");

            BootstrapperApplicationExtensionProxy.Instance.OnPlanTargetMsiPackage(eventArgs);
            OnPlanTargetMsiPackage(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnProgress(ProgressEventArgs eventArgs)
      {
      }

      /// <summary>
      /// A failing progress callback is only logged, not turned into a fatal error, so a progress
      /// display problem cannot fail the installation.
      /// </summary>
      private void OnProgress(object sender, ProgressEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnProgress(eventArgs);
               OnProgress(eventArgs);
            }
         }
         catch (Exception e)
         {
            Logger.LogError(e);
         }
      }

      protected virtual void OnRegisterBegin(RegisterBeginEventArgs eventArgs)
      {
      }

      private void OnRegisterBegin(object sender, RegisterBeginEventArgs eventArgs)
      {
         try
         {
            eventArgs.Result = CancelIfRequired(eventArgs.Result);
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnRegisterBegin(eventArgs);
               OnRegisterBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnRegisterComplete(RegisterCompleteEventArgs eventArgs)
      {
      }

      private void OnRegisterComplete(object sender, RegisterCompleteEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnRegisterComplete(eventArgs);
               OnRegisterComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Empty hook. A derived class can use GetPayload and
      /// ResolveSourceFromResolvedSourceFolderSet here to answer Download or point the engine at a
      /// local copy.
      /// </summary>
      protected virtual void OnResolveSource(ResolveSourceEventArgs eventArgs)
      {
      }

      /// <summary>
      /// Logs both candidate sources before cancellation is applied, so the log shows what the
      /// engine offered even when the user has already cancelled.
      /// </summary>
      private void OnResolveSource(object sender, ResolveSourceEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[ResolveSource] DownloadSource: {eventArgs.DownloadSource}, LocalSource: {eventArgs.LocalSource}, PackageOrContainerId: {eventArgs.PackageOrContainerId}, PayloadId: {eventArgs.PayloadId}, Result: {eventArgs.Result}");
            eventArgs.Result = CancelIfRequired(eventArgs.Result);

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnResolveSource(eventArgs);
               OnResolveSource(eventArgs);
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnRestartRequired(RestartRequiredEventArgs eventArgs)
      {
      }

      private void OnRestartRequired(object sender, RestartRequiredEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnRestartRequired(eventArgs);
               OnRestartRequired(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Final decision at exit. The always-restart switch requests a restart only when the run
      /// reached Finished and none is pending. Any requested restart becomes Result.Restart unless
      /// the command line suppresses it. Logs are then backed up and any post-install subscriptions
      /// still active are removed.
      /// </summary>
      protected virtual void OnShutdown(ShutdownEventArgs eventArgs)
      {
         Logger.LogEvent();

         if (Burn.IsRestartAlwaysRequired && Burn.Phase == BurnPhase.Finished && !Burn.Result.IsRestartRequested)
         {
            Logger.Log(LogLevel.Standard, "[Shutdown] Always restart requested on command line, requesting restart");
            Burn.Result.RequestRestart(false);
         }

         if (Burn.Result.IsRestartRequested)
         {
            eventArgs.Result = Result.Restart;
         }

         // ReSharper disable once InvertIf
         if (eventArgs.Result == Result.Restart && Burn.IsRestartSuppressed)
         {
            Logger.Log(LogLevel.Standard, "[Shutdown] Restart suppressed on command line, suppressing restart");
            eventArgs.Result = Result.None;
         }
         Logger.Log(LogLevel.Standard, $"[Shutdown] Result: {eventArgs.Result}");

         // Log backup happens after the restart decision is logged, so the backed-up files include
         // the final result line.
         LogFileBackup.BackupLogFiles();
         UnsubscribeFromConfigurationEvents();
         UnsubscribeFromInstallationQualificationEvents();
      }

      private void OnShutdown(object sender, ShutdownEventArgs eventArgs)
      {
         try
         {
            OnShutdown(eventArgs);
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      protected virtual void OnStartup(StartupEventArgs eventArgs)
      {
      }

      private void OnStartup(object sender, StartupEventArgs eventArgs)
      {
         try
         {
            OnStartup(eventArgs);
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Lets Windows shut down while only Detect or Plan has run and nothing on the system has
      /// changed yet; in every other phase the default answer is Cancel.
      /// </summary>
      protected virtual void OnSystemShutdown(SystemShutdownEventArgs eventArgs)
      {
         // Allow the system shutdown during Detect/Plan, otherwise block it.
         eventArgs.Result = (Burn.Phase == BurnPhase.Detect || Burn.Phase == BurnPhase.Plan) ? Result.Ok : Result.Cancel;
      }

      private void OnSystemShutdown(object sender, SystemShutdownEventArgs eventArgs)
      {
         try
         {
            Logger.LogEvent();
            Logger.Log(LogLevel.Standard, $"[SystemShutdown] System shutdown requested, Reasons: {eventArgs.Reasons}");

            // A critical shutdown cannot be blocked
            if (eventArgs.Reasons.HasFlag(EndSessionReasons.Critical))
            {
               eventArgs.Result = Result.Ok;
               return;
            }

            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnSystemShutdown(eventArgs);
               OnSystemShutdown(eventArgs);
            }
            Logger.Log(LogLevel.Standard, $"[SystemShutdown] Requesting: {eventArgs.Result}");

            // Logs are backed up only when the shutdown is allowed to proceed, while the process
            // can still write them.
            if (eventArgs.Result == Result.Ok)
            {
               LogFileBackup.BackupLogFiles();
            }
         }
         catch (Exception e)
         {
            eventArgs.Result = OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Uses SetError on the result rather than SetFatalError, so the crash is reflected in the
      /// final outcome. The exception's message is used when the object is an Exception, otherwise
      /// a fixed text.
      /// </summary>
      protected virtual void OnUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
      {
         var exception = eventArgs.ExceptionObject as Exception;
         if (exception != null)
         {
            Logger.LogError("Unhandled exception", exception);
         }
         else
         {
            Logger.Log(LogLevel.Error, "Unhandled exception");
         }
         Burn.Result.SetError(Constants.ERROR_INSTALL_FAILURE, exception == null ? "Unhandled exception" : exception.Message);
      }

      protected virtual void OnUnregisterBegin(UnregisterBeginEventArgs eventArgs)
      {
      }

      private void OnUnregisterBegin(object sender, UnregisterBeginEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnUnregisterBegin(eventArgs);
               OnUnregisterBegin(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      protected virtual void OnUnregisterComplete(UnregisterCompleteEventArgs eventArgs)
      {
      }

      private void OnUnregisterComplete(object sender, UnregisterCompleteEventArgs eventArgs)
      {
         try
         {
            lock (SynchronizationObject) // This must be done so a message box that is potentially shown by the extensions is not shown concurrently with another extension.
            {
               BootstrapperApplicationExtensionProxy.Instance.OnUnregisterComplete(eventArgs);
               OnUnregisterComplete(eventArgs);
            }
         }
         catch (Exception e)
         {
            OnInternalError(e, true);
         }
      }

      /// <summary>
      /// Called from OnApplyComplete; the remove-then-add pairs leave exactly one subscription per
      /// event even if apply completes again in the same process.
      /// </summary>
      private void SubscribeToConfigurationEvents()
      {
         Logger.Log(LogLevel.Standard, "[Configuration] Subscribing for events");
         ChromeleonBa.ConfigurationModel.ConfigurationBegin -= OnConfigurationBegin;                   // prevent multiple subscriptions
         ChromeleonBa.ConfigurationModel.ConfigurationBegin += OnConfigurationBegin;                   // subscribe
         ChromeleonBa.ConfigurationModel.ConfigurationComplete -= OnConfigurationComplete;             // prevent multiple subscriptions
         ChromeleonBa.ConfigurationModel.ConfigurationComplete += OnConfigurationComplete;             // subscribe
      }

      private void SubscribeToInstallationQualificationEvents()
      {
         Logger.Log(LogLevel.Standard, "[InstallationQualification] Subscribing for events");
         ChromeleonBa.InstallationQualificationModel.QualificationBegin -= OnInstallationQualificationBegin;       // prevent multiple subscriptions
         ChromeleonBa.InstallationQualificationModel.QualificationBegin += OnInstallationQualificationBegin;       // subscribe
         ChromeleonBa.InstallationQualificationModel.QualificationComplete -= OnInstallationQualificationComplete; // prevent multiple subscriptions
         ChromeleonBa.InstallationQualificationModel.QualificationComplete += OnInstallationQualificationComplete; // subscribe
         ChromeleonBa.InstallationQualificationModel.QualificationProgress -= OnInstallationQualificationProgress; // prevent multiple subscriptions
         ChromeleonBa.InstallationQualificationModel.QualificationProgress += OnInstallationQualificationProgress; // subscribe
      }

      /// <summary>
      /// Called from OnConfigurationComplete and again from OnShutdown. Removing a handler that is
      /// no longer subscribed does nothing, and the try block keeps an exception from the model
      /// from interrupting shutdown.
      /// </summary>
      private void UnsubscribeFromConfigurationEvents()
      {
         try
         {
            Logger.Log(LogLevel.Standard, $"[Configuration] Unsubscribing from events");
            ChromeleonBa.ConfigurationModel.ConfigurationBegin -= OnConfigurationBegin;
            ChromeleonBa.ConfigurationModel.ConfigurationComplete -= OnConfigurationComplete;
         }
         catch (Exception e)
         {
            Logger.LogError("[Configuration] Failed to unsunbscribe from events", e);
         }
      }

      private void UnsubscribeFromInstallationQualificationEvents()
      {
         try
         {
            Logger.Log(LogLevel.Standard, $"[InstallationQualification] Unsubscribing from events");
            ChromeleonBa.InstallationQualificationModel.QualificationBegin -= OnInstallationQualificationBegin;
            ChromeleonBa.InstallationQualificationModel.QualificationComplete -= OnInstallationQualificationComplete;
            ChromeleonBa.InstallationQualificationModel.QualificationProgress -= OnInstallationQualificationProgress;
         }
         catch (Exception e)
         {
            Logger.LogError("[InstallationQualification] Failed to unsubscribe from events", e);
         }
      }

      /// <summary>
      /// Only a neutral None is replaced. Example: once the result is cancelled, None becomes
      /// Cancel, while Retry or Ignore chosen by the engine pass through unchanged.
      /// </summary>
      private static Result CancelIfRequired(Result result)
      {
         return Burn.Result.IsCanceled && result == Result.None ? Result.Cancel : result;
      }

      /// <summary>
      /// Skip starts false, and each rule can only set it to true, so any single matching condition
      /// skips the step. Example: an uninstall with the bundle present, a successful apply and
      /// runOnUninstallRequested false is still skipped by the last rule.
      /// </summary>
      private static void DeterminePostInstallStepRunState(PostInstallStepModelBase model, bool commandLineSkipRequested, bool runOnUninstallRequested, string modelLogName)
      {
         model.Skip = false;

         // Do not run if the computer has been restarted, regardless of the cause
         if (Burn.Result.IsRestartRequested)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping because restart is requested");
            model.Skip = true;
         }

         // Do not start if this bundle is running as a related bundle and something requests a restart, in case of which the installation might still be running in the parent bundle
         // ReSharper disable once InvertIf
         if (Burn.IsRunAsRelatedBundle)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping because this is being run as a related bundle");
            model.Skip = true;
         }

         // Do not start if Apply phase was not successful
         if (!Burn.Result.IsSuccess)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping because Apply phase was not successful");
            model.Skip = true;
         }

         // Do not start if skip was requested on the command line
         if (commandLineSkipRequested)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping as requested on the command line");
            model.Skip = true;
         }

         // Do not start if this bundle is being uninstalled and something is wrong or if the user opted not to run on uninstall
         if (Burn.PlanAction != LaunchAction.Uninstall)
         {
            // The two remaining rules apply only to uninstall; any other action keeps whatever the
            // earlier checks decided.
            return;
         }

         if (!Burn.IsBundlePresent)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping because the bundle is not present");
            model.Skip = true;
         }

         // ReSharper disable once InvertIf
         if (!runOnUninstallRequested)
         {
            Logger.Log(LogLevel.Standard, $"[{modelLogName}] Skipping as requested in the bundle configuration");
            model.Skip = true;
         }
      }

      /// <summary>
      /// Only RestartRequired is accepted; anything else returns Error. During uninstall a restart
      /// happens immediately only when running as a related bundle or when the bundle allows it,
      /// and is otherwise requested for completion with Result.None. Every other action restarts
      /// immediately. The flag passed to RequestRestart matches the immediate-or-completion choice
      /// shown in the log text.
      /// </summary>
      private static Result DetermineRestartBehavior(ApplyRestart restart)
      {
         if (restart != ApplyRestart.RestartRequired)
         {
            Logger.Log(LogLevel.Standard, $"[Restart] Invalid request: {restart}, returning error");
            return Result.Error;
         }

         switch (Burn.PlanAction)
         {
            case LaunchAction.Uninstall:
               // Take over restart if uninstall is explicitly allowed or if this bundle has been executed by a parent bundle (the parent determines the actual restart policy)
               if (Burn.IsRunAsRelatedBundle || Burn.BundleConfiguration.IsRestartAllowedOnUninstall)
               {
                  Logger.Log(LogLevel.Standard, "[Restart] Requesting immediate restart");
                  Burn.Result.RequestRestart(true);
                  return Result.Restart;
               }
               Logger.Log(LogLevel.Standard, "[Restart] Requesting restart on completion");
               Burn.Result.RequestRestart(false);
               return Result.None;

            default:
               Logger.Log(LogLevel.Standard, "[Restart] Requesting immediate restart");
               Burn.Result.RequestRestart(true);
               return Result.Restart;
         }
      }

      /// <summary>
      /// A package that already initiated a restart cannot be stopped, so an immediate restart is
      /// recorded and None is answered. Without a restart request the Result passes through
      /// unchanged. Only RestartRequired reaches the plan-action decision.
      /// </summary>
      private static Result DetermineRestartBehavior(ExecutePackageCompleteEventArgs eventArgs)
      {
         if (eventArgs.Restart == ApplyRestart.RestartInitiated)
         {
            Logger.LogWarning($"[Execute] Package: {eventArgs.PackageId} initiated a restart, the restart cannot be suppressed");
            Burn.Result.RequestRestart(true);
            return Result.None;
         }

         if (eventArgs.Restart != ApplyRestart.RestartRequired)
         {
            Logger.Log(LogLevel.Standard, "[Restart] No restart requested, nothing to do");
            return eventArgs.Result;
         }
         return DetermineRestartBehavior(eventArgs.Restart);
      }

      /// <summary>
      /// Find the applicable item.
      /// </summary>
      /// <param name="id">The identifier.</param>
      /// <returns>The applicable item if found, null otherwise.</returns>
      internal static IApplicableItem GetApplicableItem(string id)
      {
         var result = ChromeleonBa.Burn.ApplicableItems.FirstOrDefault(value => value.IsMatch(id));
         if (result != null)
         {
            return result;
         }

         // Every failed lookup writes an error line, so callers such as OnError and
         // OnExecutePackageBegin log unknown ids without doing it themselves.
         Logger.Log(LogLevel.Error, $"Attempt to access unknown package or bundle {id}");

         return null;
      }

      /// <summary>
      /// Searches each stored folder for the payload, first by Name and, if that file is missing
      /// and the item has a root directory, by NameWithoutRoot. The first existing file is given to
      /// the engine through SetLocalSource and the method returns true. Example: folder "D:\Media"
      /// with Name "pkg\a.msi" is probed as "D:\Media\pkg\a.msi" first. Any exception is logged and
      /// reported as false.
      /// </summary>
      protected bool ResolveSourceFromResolvedSourceFolderSet(ManifestPayloadItem payloadItem)
      {
         try
         {
            foreach (var resolvedSourceFolder in ResolvedSourceFolderSet)
            {
               // ReSharper disable once AssignNullToNotNullAttribute
               var payloadFilePath = Path.GetFullPath(Path.Combine(resolvedSourceFolder, payloadItem.Name));
               // The second probe only happens when the first file is missing and
               // RootDirectoryName is set; otherwise the same missing path is tested again below
               // and the loop moves to the next folder.
               if (!File.Exists(payloadFilePath) && !string.IsNullOrEmpty(payloadItem.RootDirectoryName))
               {
                  // ReSharper disable once AssignNullToNotNullAttribute
                  payloadFilePath = Path.GetFullPath(Path.Combine(resolvedSourceFolder, payloadItem.NameWithoutRoot));
               }

               // ReSharper disable once InvertIf
               if (File.Exists(payloadFilePath))
               {
                  Logger.Log(LogLevel.Standard, $"[ResolveSource] Resolved source from stored folders: {payloadFilePath}");
                  Burn.SetLocalSource(payloadItem.PackageId, payloadItem.PayloadId, payloadFilePath);
                  return true;
               }
            }

            Logger.Log(LogLevel.Standard, "[ResolveSource] No match found in stored folders");
            return false;
         }
         catch (Exception exception)
         {
            Logger.LogError("[ResolveSource] Failed to retrieve package from stored folders", exception);
            return false;
         }
      }

      /// <summary>
      /// The validators report shortage by throwing; the exception message becomes the return
      /// value, so OnApplyBegin only has to test for a non-empty string. The system drive is
      /// checked first, so its message wins when both drives are short.
      /// </summary>
      private static string ValidateAvailableFreeDriveSpace()
      {
         try
         {
            ValidateAvailableSpaceForSystemDrive();
            ValidateAvailableSpaceForInstallFolderDrive();

            // no errors
            return string.Empty;
         }
         catch (Exception exception)
         {
            return exception.Message;
         }
      }

      /// <summary>
      /// Checks a custom install drive only when an install folder is defined and lies on a drive
      /// other than the system drive. Otherwise its packages were already counted in the system
      /// drive check. Example: system drive C: and folder D:\App check D: against the sum of
      /// EstimatedInstallSize for packages that use the custom folder.
      /// </summary>
      private static void ValidateAvailableSpaceForInstallFolderDrive()
      {
         // No install folder defined
         if (!Burn.IsInstallFolderDefined)
         {
            return;
         }

         // No custom drive selected for install
         var driveInfo = InstallSizeValidator.GetDriveInfoForPath(Burn.InstallFolder);
         // ReSharper disable once InvertIf
         if (driveInfo == null || driveInfo.ToString().IsMatchIgnoreCase(InstallSizeValidator.SystemDrive.ToString()))
         {
            return;
         }

         // Validate that we have enough space for the sum of all packages that are using the custom install folder (acquisition must be done on system drive)
         InstallSizeValidator.ValidateAvailableSpaceForDrive(driveInfo, Burn.Packages.Where(value => value.ExtendedAttributes.UsesCustomInstallFolder).Aggregate((ulong)0, (current, value) => current + value.EstimatedInstallSize));
      }

      /// <summary>
      /// The system drive must hold acquisition plus install size for every package, including
      /// those that install elsewhere. Example: packages needing 100 + 400 and 50 + 200 require 750
      /// on the system drive. The total is summed as ulong starting from zero.
      /// </summary>
      private static void ValidateAvailableSpaceForSystemDrive()
      {
         // Validate that we have enough space for the acquisition and install size of all packages on the system drive
         InstallSizeValidator.ValidateAvailableSpaceForDrive(InstallSizeValidator.SystemDrive, Burn.Packages.Aggregate((ulong)0, (current, value) => current + value.EstimatedAcquisitionSize + value.EstimatedInstallSize));
      }

      /// <summary>
      /// Shared trace line for every planning step: the detected state, the engine's default
      /// request and the request after that step.
      /// </summary>
      private static void LogPackagePlanning(string planPhase, IApplicableItem item, PlanPackageBeginEventArgs eventArgs)
      {
         Logger.Log(LogLevel.Standard, $"[{planPhase}] State: {item.DetectedState}, Default requests: {item.PlannedState}, Requesting: {eventArgs.State}");
      }

      /// <summary>
      /// Only configuration packages are affected; the SkipConfiguration switch turns their request
      /// into None, and every other package keeps its incoming state.
      /// </summary>
      private static RequestState PlanConfiguration(IApplicableItem item, PlanPackageBeginEventArgs eventArgs)
      {
         if (!item.IsConfigurationPackage)
         {
            Logger.Log(LogLevel.Standard, $"[Configuration] Package is not a configuration package, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }
         Logger.Log(LogLevel.Standard, "[Configuration] Package is a configuration package");

         // ReSharper disable once InvertIf
         if (Burn.AdditionalCommandLine.SkipConfiguration)
         {
            Logger.Log(LogLevel.Standard, "[Configuration] Skipping package as requested on the command line");
            return RequestState.None;
         }
         return eventArgs.State;
      }

      /// <summary>
      /// A detected downgrade is never installed; it is set to None except during uninstall, where
      /// the incoming request is kept so the package can still be removed.
      /// </summary>
      private static RequestState PlanDowngrade(Package package, PlanPackageBeginEventArgs eventArgs)
      {
         if (!package.IsDowngradeDetected)
         {
            Logger.Log(LogLevel.Standard, $"[Downgrade] Package is not a downgrade, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }
         Logger.Log(LogLevel.Standard, "[Downgrade] Downgrade detected");

         return Burn.PlanAction == LaunchAction.Uninstall ? eventArgs.State : RequestState.None;
      }

      /// <summary>
      /// Acts only in repair mode, where a package that cannot be repaired is set to None and a
      /// repairable one keeps its incoming request.
      /// </summary>
      private static RequestState PlanRepair(IApplicableItem item, PlanPackageBeginEventArgs eventArgs)
      {
         if (Burn.PlanAction != LaunchAction.Repair)
         {
            Logger.Log(LogLevel.Standard, $"[Repair] Not in repair mode, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }
         if (item.IsRepairable)
         {
            Logger.Log(LogLevel.Standard, $"[Repair] Package is repairable, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }
         Logger.Log(LogLevel.Standard, "[Repair] Package is not repairable");
         return RequestState.None;
      }

      /// <summary>
      /// Instance method because it reads and clears ForcedRestartPackage. Before the package that
      /// forced the restart, every non-configuration package gets None. That package itself is
      /// handled specially and clears the field. Every package planned after it hits the first
      /// check and keeps its state. The id comparison uses string.Equals, so it is case-sensitive.
      /// </summary>
      private RequestState PlanResume(IApplicableItem item, PlanPackageBeginEventArgs eventArgs)
      {
         if (string.IsNullOrWhiteSpace(ForcedRestartPackage))
         {
            Logger.Log(LogLevel.Standard, $"[Resume] No restart package found, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }

         if (eventArgs.PackageId.Equals(ForcedRestartPackage))
         {
            Logger.Log(LogLevel.Standard, "[Resume] Session was resumed, package initiated restart");
            ForcedRestartPackage = string.Empty;
            // The package that forced the restart already ran. It is requested Present only when
            // repairing a package detected as present, and None otherwise.
            return Burn.PlanAction == LaunchAction.Repair && item.IsDetectedAsPresent ? RequestState.Present : RequestState.None;
         }

         // Skip all packages except configuration packages, which are repeated on resume
         if (item.IsConfigurationPackage)
         {
            Logger.Log(LogLevel.Standard, $"[Resume] Session was resumed, package is a configuration package, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }

         // The package was already detected as present, skip it because it has been already installed before restart - a package that is only detected as present should not be repeated because it might prompt unecessary UI on resume
         Logger.Log(LogLevel.Standard, "[Resume] Session was resumed, skipping package, because it was already applied before restart");
         return RequestState.None;
      }

      /// <summary>
      /// Maps the selection of a selectable package whose install condition holds to a request.
      /// Install gives Present or None, Modify gives Present or Absent, and Repair gives Repair or
      /// None. Uninstall and unexpected actions keep the incoming state. Example: a deselected
      /// package during Modify is requested Absent, so it gets removed.
      /// </summary>
      private static RequestState PlanSelectable(Package package, PlanPackageBeginEventArgs eventArgs)
      {
         if (!package.IsSelectable)
         {
            Logger.Log(LogLevel.Standard, $"[Selectable] Package is not selectable, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }

         if (!package.IsInstallConditionTrue)
         {
            Logger.Log(LogLevel.Standard, $"[Selectable] Install condition is false, will not overwrite: {eventArgs.State}");
            return eventArgs.State;
         }

         Logger.Log(LogLevel.Standard, $"[Selectable] Package is {(package.IsSelected ? "selected" : "not selected")}");

         switch (Burn.PlanAction)
         {
            case LaunchAction.Install:
               return package.IsSelected ? RequestState.Present : RequestState.None;

            case LaunchAction.Modify:
               return package.IsSelected ? RequestState.Present : RequestState.Absent;

            case LaunchAction.Repair:
               return package.IsSelected ? RequestState.Repair : RequestState.None;

            case LaunchAction.Uninstall:
               // remove package marked for deselection only as we don't want to modify the state of packages that didn't participate in the installation process
               return eventArgs.State;

            default:
               Logger.Log(LogLevel.Standard, $"[Selectable] Unexpected plan action: {Burn.PlanAction}");
               return eventArgs.State;
         }
      }

      /// <summary>
      /// Handles a source request. A non-blank DownloadSource answers Download and returns null.
      /// Otherwise the payload is looked up by container or package id and payload id and returned,
      /// possibly null, with Result left for the caller to decide.
      /// </summary>
      internal ManifestPayloadItem GetPayload(ResolveSourceEventArgs eventArgs)
      {
         // Download from given location (package/payload/both is null)
         if (!string.IsNullOrWhiteSpace(eventArgs.DownloadSource))
         {
            eventArgs.Result = Result.Download;
            Logger.Log(LogLevel.Standard, $"[Payload] Downloading from: {eventArgs.DownloadSource}, Result: {eventArgs.Result}");
            return null;
         }

         // Download from download url of payload, if it exists there
         var payload = Burn.Payloads[new PayloadCollectionIndexer {ContainerOrPackageId = eventArgs.PackageOrContainerId, PayloadId = eventArgs.PayloadId}];
         // ReSharper disable once InvertIf
         if (payload != null)
         {
            Logger.Log(LogLevel.Standard, $"[Payload] Container: {payload.ContainerId}, Package: {payload.PackageId}, Payload: {payload.PayloadId}, Name: {payload.Name}, NameWithoutRoot: {payload.NameWithoutRoot}, RootDirectoryName: {payload.RootDirectoryName}");
         }
         return payload;
      }

      /// <summary>
      /// Records how a package ended. For items that are not rolling back, the status and vitality
      /// are stored and successes go to the status log. A failure of a configuration package is
      /// kept as its own result. A vital failure becomes the bundle error. A non-vital failure
      /// marks the result incomplete and, only when it is a cancellation, also sets the error.
      /// </summary>
      private static void ProcessPackageCompleteResult(IApplicableItem item, int status, bool isVital)
      {
         if (item != null && !item.IsRollback)
         {
            // Only for fresh installs
            item.ApplyStatus = status;
            item.Result.ReturnCode = status;
            item.Result.IsVital = isVital;
            // ReSharper disable once InvertIf
            if (Burn.Result.IsSuccessStatus(status))
            {
               PackageStatusLogger.Update(item);
            }
         }

         // Status is OK, nothing to do
         if (Burn.Result.IsSuccessStatus(status))
         {
            return;
         }

         // Attempt to report the return code of the configuration package first, don't overwrite it
         if (item != null && item.IsConfigurationPackage)
         {
            // ReSharper disable once PossibleNullReferenceException
            ChromeleonBa.ConfigurationModel.ConfigurationPackageResult = status;
            // Returning here keeps a configuration package failure out of the bundle error and
            // stops it from marking the result incomplete.
            return;
         }

         // Make sure a vital failure is reported, regardless of canceled or success/warning status by any previous package
         if (isVital)
         {
            // A vital failure overwrites any earlier cancelled, success or warning status, so the
            // bundle reports the failure.
            Burn.Result.SetError(status);
            return;
         }

         // We can only cancel if all packages are not vital
         if (Burn.Result.IsCanceledStatus(status))
         {
            Burn.Result.SetError(status);
         }

         // Notify the user that the result is incomplete
         Burn.Result.IsIncomplete = true;
      }

      /// <summary>
      /// Applies default selections after detection. Unselected checkbox items whose default is
      /// Present get selected. In each radio group with nothing selected, the items whose default
      /// is Present get selected, and the None item is chosen when every other item stays
      /// unselected. Example: a group with A (default Present), B and None, all unselected, ends
      /// with A selected and None not.
      /// </summary>
      private static void SelectDefaultSelectableItems()
      {
         Burn.SelectableItems.Log("[Detect] Detected selectable item states");

         // Display "please install" always by default
         Burn.SelectableItems.Where(item => item.IsCheckBoxGroupMember && !item.IsSelected && item.DefaultInstallState == RequestState.Present).ToList().ForEach(item => item.IsSelected = true);

         // Select the default for radio button groups if it is enabled and nothing else is selected
         var radioButtonGroups = Burn.Manifest.SelectionGroups.Where(selectionGroup => selectionGroup.Mode == SelectionGroupMode.RadioButton).ToArray();
         foreach (var radioButtonGroup in radioButtonGroups)
         {
            // Get all items that belong to the current radio group
            var itemList = Burn.SelectableItems.Where(item => radioButtonGroup.Id.IsMatch(item.SelectionGroupId)).ToList();

            // None of the items is selected, try to enable the "install default" one
            // ReSharper disable once InvertIf
            if (itemList.All(item => !item.IsSelected))
            {
               // Select the "install default" one instead of None if the radio button is not None
               itemList.Where(item => item.DefaultInstallState == RequestState.Present).ToList().ForEach(item => item.IsSelected = true);
            }

            // Select None if all other items are deselected
            // ReSharper disable once InvertIf
            var noneItem = itemList.FirstOrDefault(item => item.IsNone);
            if (noneItem != null)
            {
               // Runs after the default step above, so None is chosen only when no item defaulted
               // to Present, or when the group has no such item.
               if (itemList.Where(item => !item.IsNone).All(item => !item.IsSelected))
               {
                  noneItem.IsSelected = true;
               }
            }
         }
         Burn.SelectableItems.Log("[Detect] Defaulted selectable item states");
      }

      /// <summary>
      /// Applies the response file to selections, for non-repair actions only; OnPlanBegin calls it
      /// only on the first plan run. Blank or unknown component names are logged. Radio items are
      /// ignored during a related bundle upgrade. Disabled items change only when the request is
      /// forced. Absent deselects, Present selects and None leaves the item unchanged.
      /// </summary>
      private static void UpdateSelectableItemsFromResponseFile()
      {
         if (!Burn.HasResponseFile)
         {
            return;
         }

         if (Burn.PlanAction == LaunchAction.Repair)
         {
            Logger.Log(LogLevel.Standard, $"[ResponseFile] Action: {Burn.PlanAction}, ignoring request states");
            return;
         }

         Burn.SelectableItems.Log("[ResponseFile] Selectable item states before update");
         foreach (var component in ChromeleonBa.Burn.AdditionalCommandLine.ResponseFile.Components)
         {
            // Components are matched to items by ShortName through IsMatch; a blank name is
            // treated as unknown without a lookup.
            var item = string.IsNullOrWhiteSpace(component.Name) ? null : ChromeleonBa.Burn.SelectableItems.FirstOrDefault(value => value.ShortName.IsMatch(component.Name));
            if (item == null)
            {
               Logger.Log(LogLevel.Error, $"[ResponseFile] Unknown component: {component.Name}");
            }
            else if (Burn.IsRelatedBundleUpgrade && item.IsRadioButtonGroupMember)
            {
               Logger.Log(LogLevel.Standard, $"[ResponseFile] This is an upgrade, {item.Id} ({item.ShortName}) is a radio button, ignoring request");
            }
            else if (!item.IsEnabled && !component.IsForced)
            {
               Logger.Log(LogLevel.Standard, $"[ResponseFile] Selectable item {item.Id} ({item.ShortName}) is disabled, ignoring request");
            }
            else
            {
               // A forced request still changes a disabled item but leaves a warning in the log,
               // so the override is visible afterwards.
               if (!item.IsEnabled && component.IsForced)
               {
                  Logger.LogWarning($"[ResponseFile] Selectable item {item.Id} ({item.ShortName}) is disabled, but the request is forced");
               }
               switch (component.RequestState)
               {
                  case RequestState.None:
                     break;

                  case RequestState.Absent:
                     item.IsSelected = false;
                     break;

                  case RequestState.Present:
                     item.IsSelected = true;
                     break;

                  default:
                     Logger.Log(LogLevel.Error, $"[ResponseFile] Invalid request state: {component.RequestState}");
                     break;
               }
            }
         }
         // States are logged before and after the update, so each change made by the response file
         // can be traced in the log.
         Burn.SelectableItems.Log("[ResponseFile] Selectable item states after update");
      }
   }
}
