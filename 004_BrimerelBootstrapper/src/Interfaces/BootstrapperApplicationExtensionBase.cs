/*
 * Provides a base for Burn bootstrapper extensions. Every engine callback is an overridable no-op,
 * and the first extension to start is published through static accessors. OnStartup registers the
 * instance in a shared static slot and OnShutdown clears it. Between those calls, the static Burn
 * and Logger properties resolve through that slot to the model held by the registered instance.
 * The model is kept only through a weak reference. Burn and Logger throw before OnStartup and
 * after OnShutdown, so the order of startup, use and shutdown matters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Bootstrapper.Interfaces
{
    /// <summary>
    /// Class implementing the base functionality of a Burn Extension.
    /// </summary>
    public abstract class BootstrapperApplicationExtensionBase : IBootstrapperApplicationExtension
    {
        /// <summary>
        /// Process-wide slot shared by all subclasses; it holds at most one registered extension,
        /// or null when none has started.
        /// </summary>
        private static BootstrapperApplicationExtensionBase s_Instance;
        /// <summary>
        /// Weak handle to the model passed to the constructor, so this extension does not extend
        /// the model's lifetime; it is read back through BurnModel.
        /// </summary>
        private WeakReference m_BurnModelReference;

        #region Properties

        /// <summary>
        /// Gets the Bootstrapper Application instance, if any.
        /// </summary>
        /// <value>The Bootstrapper Application instance or null if none.</value>
        private static BootstrapperApplicationExtensionBase Instance
        {
            // Burn and Logger both go through this getter, so they throw InvalidOperationException
            // until OnStartup has run, and again after OnShutdown.
            get
            {
                if (s_Instance == null)
                {
                    throw new InvalidOperationException(Properties.Resources.ErrorEngineNotInitialized);
                }

                return s_Instance;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
                Justification = "Parameters are validated by the calling void setter.")]
            set
            {
                // Assigning null always clears the slot, while a non-null value is stored only if
                // the slot is empty; a second extension calling OnStartup leaves the first one
                // registered and its own assignment is dropped.
                if (value == null)
                {
                    s_Instance = null;
                }
                else if (s_Instance == null)
                {
                    s_Instance = value;
                }
            }
        }

        /// <summary>
        /// Gets the Burn ViewModel.
        /// </summary>
        /// <value>The Burn ViewModel.</value>
        public static IBurnModel Burn
        {
            // Returns the model of the registered extension, not of whatever subclass the call is
            // written through, since the property is static.
            get { return Instance.BurnModel; }
        }

        /// <summary>
        /// Gets the Burn Logger.
        /// </summary>
        /// <value>The Burn Logger.</value>
        public static IBurnLogger Logger
        {
            // Goes through Burn, so it has the same startup precondition and also needs the weakly
            // held model to still be alive.
            get { return Burn.Logger; }
        }

        /// <summary>
        /// Gets the Burn ViewModel.
        /// </summary>
        /// <value>The Burn ViewModel.</value>
        private IBurnModel BurnModel
        {
            // Target is null once the model has been garbage collected, and the as-cast also gives
            // null if the target is not an IBurnModel.
            get { return m_BurnModelReference.Target as IBurnModel; }
            set { m_BurnModelReference = new WeakReference(value); }
        }

        #endregion

        /// <summary>
        /// Stores the model only; this instance is not reachable through Burn or Logger until
        /// OnStartup runs on it.
        /// </summary>
        protected BootstrapperApplicationExtensionBase(IBurnModel burnModel)
        {
            BurnModel = burnModel;
        }

        /// <summary>
        /// This and the handlers below are empty virtual hooks, so subclasses override only the
        /// engine events they need; only OnStartup and OnShutdown carry behavior here.
        /// </summary>
        public virtual void OnApplyBegin(ApplyBeginEventArgs eventArgs)
        {
        }

        public virtual void OnApplyComplete(ApplyCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnApplyPhaseCount(ApplyPhaseCountArgs eventArgs)
        {
        }

        public virtual void OnCacheAcquireBegin(CacheAcquireBeginEventArgs eventArgs)
        {
        }

        public virtual void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnCacheAcquireProgress(CacheAcquireProgressEventArgs eventArgs)
        {
        }

        public virtual void OnCacheBegin(CacheBeginEventArgs eventArgs)
        {
        }

        public virtual void OnCacheComplete(CacheCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnCachePackageBegin(CachePackageBeginEventArgs eventArgs)
        {
        }

        public virtual void OnCachePackageComplete(CachePackageCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnCacheVerifyBegin(CacheVerifyBeginEventArgs eventArgs)
        {
        }

        public virtual void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnDetectBegin(DetectBeginEventArgs eventArgs)
        {
        }

        public virtual void OnDetectCompatiblePackage(DetectCompatiblePackageEventArgs eventArgs)
        {
        }

        public virtual void OnDetectComplete(DetectCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnDetectForwardCompatibleBundle(DetectForwardCompatibleBundleEventArgs eventArgs)
        {
        }

        public virtual void OnDetectMsiFeature(DetectMsiFeatureEventArgs eventArgs)
        {
        }

        public virtual void OnDetectPackageBegin(DetectPackageBeginEventArgs eventArgs)
        {
        }

        public virtual void OnDetectPackageComplete(DetectPackageCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnDetectPriorBundle(DetectPriorBundleEventArgs eventArgs)
        {
        }

        public virtual void OnDetectRelatedBundle(DetectRelatedBundleEventArgs eventArgs)
        {
        }

        public virtual void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs)
        {
        }

        public virtual void OnDetectTargetMsiPackage(DetectTargetMsiPackageEventArgs eventArgs)
        {
        }

        public virtual void OnDetectUpdate(DetectUpdateEventArgs eventArgs)
        {
        }

        public virtual void OnDetectUpdateBegin(DetectUpdateBeginEventArgs eventArgs)
        {
        }

        public virtual void OnDetectUpdateComplete(DetectUpdateCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnElevate(ElevateEventArgs eventArgs)
        {
        }

        public virtual void OnError(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs eventArgs)
        {
        }

        public virtual void OnExecuteBegin(ExecuteBeginEventArgs eventArgs)
        {
        }

        public virtual void OnExecuteComplete(ExecuteCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs)
        {
        }

        public virtual void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs eventArgs)
        {
        }

        public virtual void OnExecutePackageBegin(ExecutePackageBeginEventArgs eventArgs)
        {
        }

        public virtual void OnExecutePackageComplete(ExecutePackageCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnExecutePatchTarget(ExecutePatchTargetEventArgs eventArgs)
        {
        }

        public virtual void OnExecuteProgress(ExecuteProgressEventArgs eventArgs)
        {
        }

        public virtual void OnLaunchApprovedExeBegin(LaunchApprovedExeBeginArgs eventArgs)
        {
        }

        public virtual void OnLaunchApprovedExeComplete(LaunchApprovedExeCompleteArgs eventArgs)
        {
        }

        public virtual void OnPlanBegin(PlanBeginEventArgs eventArgs)
        {
        }

        public virtual void OnPlanCompatiblePackage(PlanCompatiblePackageEventArgs eventArgs)
        {
        }

        public virtual void OnPlanComplete(PlanCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnPlanMsiFeature(PlanMsiFeatureEventArgs eventArgs)
        {
        }

        public virtual void OnPlanPackageBegin(PlanPackageBeginEventArgs eventArgs)
        {
        }

        public virtual void OnPlanPackageComplete(PlanPackageCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnPlanRelatedBundle(PlanRelatedBundleEventArgs eventArgs)
        {
        }

        public virtual void OnPlanTargetMsiPackage(PlanTargetMsiPackageEventArgs eventArgs)
        {
        }

        public virtual void OnProgress(ProgressEventArgs eventArgs)
        {
        }

        public virtual void OnRegisterBegin(RegisterBeginEventArgs eventArgs)
        {
        }

        public virtual void OnRegisterComplete(RegisterCompleteEventArgs eventArgs)
        {
        }

        public virtual void OnResolveSource(ResolveSourceEventArgs eventArgs)
        {
        }

        public virtual void OnRestartRequired(RestartRequiredEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Overrides should call this base method, otherwise the static slot stays set after
        /// shutdown.
        /// </summary>
        public virtual void OnShutdown(ShutdownEventArgs eventArgs)
        {
            // Logging comes before clearing the slot because Logger throws once Instance is null.
            Logger.LogEvent("[BaExtension]");
            Logger.Log(LogLevel.Standard, "[BaExtension] [Shutdown] Releasing resources");
            // Clears the slot no matter which extension is calling, so shutting down any instance
            // unregisters whichever one is registered.
            Instance = null;
        }

        /// <summary>
        /// Overrides must call this base method before using Burn or Logger, since it is what fills
        /// the static slot.
        /// </summary>
        public virtual void OnStartup(StartupEventArgs eventArgs)
        {
            // Registration must come before the log calls below, which resolve Logger through
            // Instance; if another extension is already registered, these lines go to that
            // extension's model.
            Instance = this;
            Logger.LogEvent("[BaExtension]");
            Logger.Log(LogLevel.Standard, "[BaExtension] [Startup] Acquiring resources");
        }

        /// <summary>
        /// Unlike OnShutdown, this hook leaves the static slot untouched.
        /// </summary>
        public virtual void OnSystemShutdown(SystemShutdownEventArgs eventArgs)
        {
        }

        public virtual void OnUnregisterBegin(UnregisterBeginEventArgs eventArgs)
        {
        }

        public virtual void OnUnregisterComplete(UnregisterCompleteEventArgs eventArgs)
        {
        }
    }
}
