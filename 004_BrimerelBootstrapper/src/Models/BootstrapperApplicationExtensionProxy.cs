/*
 * Supplies the one IBootstrapperApplicationExtension that receives Burn engine events. If the
 * bundle configuration names an extension assembly and type, that type is loaded by reflection and
 * constructed with the shared Burn model. Otherwise, or if loading fails, an instance of this
 * class stands in, and every event handler on it is empty. The first read of Instance caches the
 * result in a static field for later reads. Load failures are logged and add a fatal,
 * non-user-resolvable blocker to the Burn model, so setup can report that it cannot go on while
 * event dispatch still has an object to call.
 */
namespace Brimerel.Bootstrapper.Models
{
  using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
  using System;
  using System.Globalization;
  using System.Reflection;
  using Brimerel.Bootstrapper.Blocking;
  using Brimerel.Bootstrapper.Interfaces;
  using Brimerel.Bootstrapper.Properties;
  using Brimerel.Bootstrapper.Utilities;

  internal sealed class BootstrapperApplicationExtensionProxy : IBootstrapperApplicationExtension
  {
    /// <summary>
    /// Returns the cached extension once s_Instance is set; until then, each read runs the creation
    /// path.
    /// </summary>
    internal static IBootstrapperApplicationExtension Instance
    {
      get
      {
        // On a cache hit, the separator and the creation attempt below are skipped.
        if (s_Instance != null)
        {
          return s_Instance;
        }

        // CreateExtension handles its own failures, so this catch covers exceptions that escape
        // it, such as from the logging call above or from its own error handling. They get the
        // same treatment: log, fatal blocker, empty fallback.
        try
        {
          // A bold separator sets the extension's creation messages apart in the log.
          Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
          s_Instance = CreateExtension();
        }
        catch (Exception exception)
        {
          Logger.LogError("[BootstrapperApplicationExtension]", exception);
          // The blocker is fatal and marked as not resolvable by the user; its text is the
          // localized BlockerBaExtension resource filled with the exception message.
          ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerBaExtension, exception.Message), userResolvable: false));
          // The fallback is cached as well, so later reads do not retry a failed creation.
          s_Instance = new BootstrapperApplicationExtensionProxy();
        }

        return s_Instance;
      }
    }
    private static IBurnLogger Logger
    {
      get { return ChromeleonBa.Logger; }
    }
    /// <summary>
    /// Private, so instances come only from the creation paths in this class, where they act as the
    /// do-nothing extension.
    /// </summary>
    private BootstrapperApplicationExtensionProxy()
    {
    }

    /// <summary>
    /// Chooses between the configured extension and the empty fallback. Both the assembly path and
    /// the type name must be non-blank. A missing one is a normal case: it is logged at Standard
    /// level and raises no blocker.
    /// </summary>
    private static IBootstrapperApplicationExtension CreateExtension()
    {
      try
      {
        if (string.IsNullOrWhiteSpace(ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionAssembly))
        {
          Logger.Log(LogLevel.Standard, "[BootstrapperApplicationExtension] Assembly is not specified in the bundle configuration, creating default BA extension");
          return new BootstrapperApplicationExtensionProxy();
        }

        if (string.IsNullOrWhiteSpace(ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionTypeName))
        {
          Logger.Log(LogLevel.Standard, "[BootstrapperApplicationExtension] Type name is not set in the bundle configuration, creating default BA extension");
          return new BootstrapperApplicationExtensionProxy();
        }

        Logger.Log(LogLevel.Standard, string.Format(CultureInfo.InvariantCulture, "[BootstrapperApplicationExtension] Creating Type: {0}, Assembly {1}", ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionTypeName, ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionAssembly));
        // Assembly.LoadFrom treats the setting as a file path; a file that is missing or cannot be
        // loaded throws and reaches the catch below.
        var assembly = Assembly.LoadFrom(ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionAssembly);
        // GetType returns null when the name is not found in the assembly; CreateInstance then
        // throws on the null type, which also reaches the catch.
        var type = assembly.GetType(ChromeleonBa.Burn.BundleConfiguration.BootstrapperApplicationExtensionTypeName);
        // The type needs a public constructor that takes the Burn model as its single argument.
        // The cast uses as, so an object that does not implement the interface comes back as null.
        return Activator.CreateInstance(type, ChromeleonBa.Burn) as IBootstrapperApplicationExtension;
      }
      catch (Exception exception)
      {
        // A failure in loading or construction is logged, recorded as a fatal blocker and answered
        // with the empty fallback instead of being rethrown.
        Logger.LogError("[BootstrapperApplicationExtension]", exception);
        ChromeleonBa.Burn.Blockers.Add(new Blocker(BlockerSeverity.Fatal, LocalizationHelper.FormatLocalized(Resources.BlockerBaExtension, exception.Message), userResolvable: false));
        return new BootstrapperApplicationExtensionProxy();
      }
    }

    /// <summary>
    /// Each handler from here on has an empty body, so the fallback accepts every engine event and
    /// does nothing with it.
    /// </summary>
    public void OnApplyBegin(ApplyBeginEventArgs eventArgs)
    {
    }

    public void OnApplyComplete(ApplyCompleteEventArgs eventArgs)
    {
    }

    public void OnApplyPhaseCount(ApplyPhaseCountArgs eventArgs)
    {
    }

    public void OnCacheAcquireBegin(CacheAcquireBeginEventArgs eventArgs)
    {
    }

    public void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs eventArgs)
    {
    }

    public void OnCacheAcquireProgress(CacheAcquireProgressEventArgs eventArgs)
    {
    }

    public void OnCacheBegin(CacheBeginEventArgs eventArgs)
    {
    }

    public void OnCacheComplete(CacheCompleteEventArgs eventArgs)
    {
    }

    public void OnCachePackageBegin(CachePackageBeginEventArgs eventArgs)
    {
    }

    public void OnCachePackageComplete(CachePackageCompleteEventArgs eventArgs)
    {
    }

    public void OnCacheVerifyBegin(CacheVerifyBeginEventArgs eventArgs)
    {
    }

    public void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs eventArgs)
    {
    }

    public void OnDetectBegin(DetectBeginEventArgs eventArgs)
    {
    }

    public void OnDetectCompatiblePackage(DetectCompatiblePackageEventArgs eventArgs)
    {
    }

    public void OnDetectComplete(DetectCompleteEventArgs eventArgs)
    {
    }

    public void OnDetectForwardCompatibleBundle(DetectForwardCompatibleBundleEventArgs eventArgs)
    {
    }

    public void OnDetectMsiFeature(DetectMsiFeatureEventArgs eventArgs)
    {
    }

    public void OnDetectPackageBegin(DetectPackageBeginEventArgs eventArgs)
    {
    }

    public void OnDetectPackageComplete(DetectPackageCompleteEventArgs eventArgs)
    {
    }

    public void OnDetectPriorBundle(DetectPriorBundleEventArgs eventArgs)
    {
    }

    public void OnDetectRelatedBundle(DetectRelatedBundleEventArgs eventArgs)
    {
    }

    public void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs)
    {
    }

    public void OnDetectTargetMsiPackage(DetectTargetMsiPackageEventArgs eventArgs)
    {
    }

    public void OnDetectUpdate(DetectUpdateEventArgs eventArgs)
    {
    }

    public void OnDetectUpdateBegin(DetectUpdateBeginEventArgs eventArgs)
    {
    }

    public void OnDetectUpdateComplete(DetectUpdateCompleteEventArgs eventArgs)
    {
    }

    public void OnElevate(ElevateEventArgs eventArgs)
    {
    }

    public void OnError(ErrorEventArgs eventArgs)
    {
    }

    public void OnExecuteBegin(ExecuteBeginEventArgs eventArgs)
    {
    }

    public void OnExecuteComplete(ExecuteCompleteEventArgs eventArgs)
    {
    }

    public void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs eventArgs)
    {
    }

    public void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs eventArgs)
    {
    }

    public void OnExecutePackageBegin(ExecutePackageBeginEventArgs eventArgs)
    {
    }

    public void OnExecutePackageComplete(ExecutePackageCompleteEventArgs eventArgs)
    {
    }

    public void OnExecutePatchTarget(ExecutePatchTargetEventArgs eventArgs)
    {
    }

    public void OnExecuteProgress(ExecuteProgressEventArgs eventArgs)
    {
    }

    public void OnLaunchApprovedExeBegin(LaunchApprovedExeBeginArgs eventArgs)
    {
    }

    public void OnLaunchApprovedExeComplete(LaunchApprovedExeCompleteArgs eventArgs)
    {
    }

    public void OnPlanBegin(PlanBeginEventArgs eventArgs)
    {
    }

    public void OnPlanCompatiblePackage(PlanCompatiblePackageEventArgs eventArgs)
    {
    }

    public void OnPlanComplete(PlanCompleteEventArgs eventArgs)
    {
    }

    public void OnPlanMsiFeature(PlanMsiFeatureEventArgs eventArgs)
    {
    }

    public void OnPlanPackageBegin(PlanPackageBeginEventArgs eventArgs)
    {
    }

    public void OnPlanPackageComplete(PlanPackageCompleteEventArgs eventArgs)
    {
    }

    public void OnPlanRelatedBundle(PlanRelatedBundleEventArgs eventArgs)
    {
    }

    public void OnPlanTargetMsiPackage(PlanTargetMsiPackageEventArgs eventArgs)
    {
    }

    public void OnProgress(ProgressEventArgs eventArgs)
    {
    }

    public void OnRegisterBegin(RegisterBeginEventArgs eventArgs)
    {
    }

    public void OnRegisterComplete(RegisterCompleteEventArgs eventArgs)
    {
    }

    public void OnResolveSource(ResolveSourceEventArgs eventArgs)
    {
    }

    public void OnRestartRequired(RestartRequiredEventArgs eventArgs)
    {
    }

    public void OnShutdown(ShutdownEventArgs eventArgs)
    {
    }

    public void OnStartup(StartupEventArgs eventArgs)
    {
    }

    public void OnSystemShutdown(SystemShutdownEventArgs eventArgs)
    {
    }

    public void OnUnregisterBegin(UnregisterBeginEventArgs eventArgs)
    {
    }

    public void OnUnregisterComplete(UnregisterCompleteEventArgs eventArgs)
    {
    }

    /// <summary>
    /// Cache behind Instance; null until the first read of Instance completes.
    /// </summary>
    private static IBootstrapperApplicationExtension s_Instance;
  }
}
