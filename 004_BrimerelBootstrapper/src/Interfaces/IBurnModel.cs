/*
 * Describes the state that bootstrapper code reads during a run: bundle names, versions and source
 * paths, the command the engine was given, the current phase, and the restart and resume flags. It
 * also hands out the shared logger, result and engine-variable services, so code that holds the
 * model reaches all three through it. InstallFolder is the only property with a setter.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    using System;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    /// <summary>
    /// Unknown is zero, so a field of this type that was never assigned reads as Unknown.
    /// </summary>
    public enum PackageType
    {
        Unknown = 0,

        Bundle = 1,

        Exe = 2,

        Msi = 3,

        Msp = 4,

        Msu = 5
    }

    public interface IBurnModel
    {
        IBlockerCollection Blockers { get; }

        string BundleActionDescription { get; }

        long BundleActionNumber { get; }

        string BundleForcedRestartPackage { get; }

        string BundleMarketingName { get; }

        string BundleName { get; }

        string BundleOriginalSource { get; }

        string BundleOriginalSourceFolder { get; }

        string BundleShortMarketingName { get; }

        string BundleShortVersionName { get; }

        string BundleSource { get; }

        string BundleSourceFolder { get; }

        string BundleSourceProcess { get; }

        string BundleSourceProcessFolder { get; }

        /// <summary>
        /// Typed as a Version, unlike the string version names beside it, so it can be compared.
        /// </summary>
        Version BundleVersion { get; }

        string BundleVersionName { get; }

        bool CanInstallImmediately { get; }

        /// <summary>
        /// Command is the WiX command the engine was started with; PlanAction is the LaunchAction
        /// being planned.
        /// </summary>
        Command Command { get; }

        long ExectionCounter { get; }

        bool HasElevationFailed { get; }

        bool HasPrerequisitePackageForcedRestart { get; }

        string InstallFolder { get; set; }

        bool IsBundlePresent { get; }

        bool IsInstallFolderCustomizable { get; }

        bool IsInstallFolderDefined { get; }

        bool IsInstalling { get; }

        bool IsPristineInstall { get; }

        bool IsRelatedBundleUpgrade { get; }

        bool IsRestartAlwaysRequired { get; }

        bool IsRestartPending { get; }

        bool IsRestartSuppressed { get; }

        bool IsResumeUnexpected { get; }

        bool IsResumingFromInterrupt { get; }

        bool IsResumingFromRestart { get; }

        bool IsResumingFromSuspend { get; }

        bool IsRunAsRelatedBundle { get; }

        bool IsRunFromPackageCache { get; }

        bool IsUninstalling { get; }

        IBurnLogger Logger { get; }

        string ManagedBootstrapperSource { get; }

        string ManagedBootstrapperSourceFolder { get; }

        string MostRecentRelatedBundleName { get; }

        int PackageCount { get; }

        BurnPhase Phase { get; }

        LaunchAction PlanAction { get; }

        DateTimeOffset StartTime { get; }

        string StartTimeString { get; }

        IBurnResult Result { get; }

        IBurnVariables Variables { get; }

        string WindowTitle { get; }

        /// <summary>
        /// Takes a condition in Burn's syntax and reports whether it holds for the current engine
        /// variables.
        /// </summary>
        bool EvaluateCondition(string condition);

        /// <summary>
        /// Records an integer result code together with a message as a fatal error of the run.
        /// </summary>
        void SetFatalError(int result, string message);
    }
}
