/*
 * What setup tracks for each item the engine applies: its detected, planned and applied state,
 * display names, manifest extension attributes and its own result, plus IsMatch and a phase-based
 * Reset.
 */
namespace Brimerel.Bootstrapper.Models
{
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.BootstrapperApplicationData;
    using Brimerel.Bootstrapper.Interfaces;

    /// <summary>
    /// What the engine applies: a package of this bundle or a related bundle.
    /// </summary>
    internal interface IApplicableItem
    {
        ActionState Action { get; }

        int? ApplyStatus { get; set; }

        PackageState DetectedState { get; }

        string DisplayName { get; }

        ManifestPackageExtension ExtendedAttributes { get; }

        string FormattedDisplayName { get; }

        bool IsConfigurationPackage { get; }

        bool IsDetectedAsPresent { get; }

        bool IsRepairable { get; }

        bool IsRollback { get; set; }

        PackageType PackageType { get; }

        RequestState PlannedState { get; set; }

        IBurnResult Result { get; }

        bool IsMatch(string value);

        void Reset(BurnPhase phase);
    }
}
