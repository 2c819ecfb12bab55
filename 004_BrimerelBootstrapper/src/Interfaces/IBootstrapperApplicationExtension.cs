/*
 * Declares one callback for each event of the WiX Burn bootstrapper engine, so that an extension
 * can follow a run through startup, detection, planning, applying and shutdown. Each method takes
 * the library's own event-args object and returns nothing. An extension can therefore answer the
 * engine only by changing that object, for example by setting its Result where the argument type
 * has one. The code that raises the engine events must call the matching method here, because the
 * interface itself puts no order on the calls.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public interface IBootstrapperApplicationExtension
    {
        /// <summary>
        /// In a Burn run, the register, cache, execute and unregister callbacks below fall between
        /// OnApplyBegin and OnApplyComplete.
        /// </summary>
        void OnApplyBegin(ApplyBeginEventArgs eventArgs);

        void OnApplyComplete(ApplyCompleteEventArgs eventArgs);

        void OnApplyPhaseCount(ApplyPhaseCountArgs eventArgs);

        /// <summary>
        /// The acquire and verify callbacks report a payload being copied into the package cache
        /// and then checked there.
        /// </summary>
        void OnCacheAcquireBegin(CacheAcquireBeginEventArgs eventArgs);

        void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs eventArgs);

        void OnCacheAcquireProgress(CacheAcquireProgressEventArgs eventArgs);

        void OnCacheBegin(CacheBeginEventArgs eventArgs);

        void OnCacheComplete(CacheCompleteEventArgs eventArgs);

        void OnCachePackageBegin(CachePackageBeginEventArgs eventArgs);

        void OnCachePackageComplete(CachePackageCompleteEventArgs eventArgs);

        void OnCacheVerifyBegin(CacheVerifyBeginEventArgs eventArgs);

        void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs eventArgs);

        /// <summary>
        /// Detection callbacks report what is already on the machine before anything is planned;
        /// the per-package ones fall between OnDetectPackageBegin and OnDetectPackageComplete.
        /// </summary>
        void OnDetectBegin(DetectBeginEventArgs eventArgs);

        void OnDetectCompatiblePackage(DetectCompatiblePackageEventArgs eventArgs);

        void OnDetectComplete(DetectCompleteEventArgs eventArgs);

        void OnDetectForwardCompatibleBundle(DetectForwardCompatibleBundleEventArgs eventArgs);

        void OnDetectMsiFeature(DetectMsiFeatureEventArgs eventArgs);

        void OnDetectPackageBegin(DetectPackageBeginEventArgs eventArgs);

        void OnDetectPackageComplete(DetectPackageCompleteEventArgs eventArgs);

        void OnDetectPriorBundle(DetectPriorBundleEventArgs eventArgs);

        void OnDetectRelatedBundle(DetectRelatedBundleEventArgs eventArgs);

        void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs);

        void OnDetectTargetMsiPackage(DetectTargetMsiPackageEventArgs eventArgs);

        void OnDetectUpdate(DetectUpdateEventArgs eventArgs);

        void OnDetectUpdateBegin(DetectUpdateBeginEventArgs eventArgs);

        void OnDetectUpdateComplete(DetectUpdateCompleteEventArgs eventArgs);

        /// <summary>
        /// Raised when the engine is about to start its elevated process for per-machine work.
        /// </summary>
        void OnElevate(ElevateEventArgs eventArgs);

        /// <summary>
        /// Errors reach the extension here instead of as exceptions; the args carry the error code
        /// and message, and a Result that the handler may set.
        /// </summary>
        void OnError(ErrorEventArgs eventArgs);

        void OnExecuteBegin(ExecuteBeginEventArgs eventArgs);

        void OnExecuteComplete(ExecuteCompleteEventArgs eventArgs);

        void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs);

        void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs eventArgs);

        void OnExecutePackageBegin(ExecutePackageBeginEventArgs eventArgs);

        void OnExecutePackageComplete(ExecutePackageCompleteEventArgs eventArgs);

        void OnExecutePatchTarget(ExecutePatchTargetEventArgs eventArgs);

        void OnExecuteProgress(ExecuteProgressEventArgs eventArgs);

        void OnLaunchApprovedExeBegin(LaunchApprovedExeBeginArgs eventArgs);

        void OnLaunchApprovedExeComplete(LaunchApprovedExeCompleteArgs eventArgs);

        /// <summary>
        /// Planning callbacks choose what will happen to each package, related bundle and feature
        /// before the machine is changed; the per-package ones fall between OnPlanPackageBegin and
        /// OnPlanPackageComplete.
        /// </summary>
        void OnPlanBegin(PlanBeginEventArgs eventArgs);

        void OnPlanCompatiblePackage(PlanCompatiblePackageEventArgs eventArgs);

        void OnPlanComplete(PlanCompleteEventArgs eventArgs);

        void OnPlanMsiFeature(PlanMsiFeatureEventArgs eventArgs);

        void OnPlanPackageBegin(PlanPackageBeginEventArgs eventArgs);

        void OnPlanPackageComplete(PlanPackageCompleteEventArgs eventArgs);

        void OnPlanRelatedBundle(PlanRelatedBundleEventArgs eventArgs);

        void OnPlanTargetMsiPackage(PlanTargetMsiPackageEventArgs eventArgs);

        void OnProgress(ProgressEventArgs eventArgs);

        void OnRegisterBegin(RegisterBeginEventArgs eventArgs);

        void OnRegisterComplete(RegisterCompleteEventArgs eventArgs);

        /// <summary>
        /// Called when a package's source cannot be found where the engine looked, so the handler
        /// can point it to a local path or a download location.
        /// </summary>
        void OnResolveSource(ResolveSourceEventArgs eventArgs);

        void OnRestartRequired(RestartRequiredEventArgs eventArgs);

        /// <summary>
        /// OnShutdown is the engine ending the bootstrapper, while OnSystemShutdown is Windows
        /// itself asking to log off or shut down.
        /// </summary>
        void OnShutdown(ShutdownEventArgs eventArgs);

        void OnStartup(StartupEventArgs eventArgs);

        void OnSystemShutdown(SystemShutdownEventArgs eventArgs);

        void OnUnregisterBegin(UnregisterBeginEventArgs eventArgs);

        void OnUnregisterComplete(UnregisterCompleteEventArgs eventArgs);
    }
}
