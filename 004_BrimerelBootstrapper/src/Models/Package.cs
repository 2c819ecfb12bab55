using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;
using ActionState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ActionState;
using DetectRelatedMsiPackageEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedMsiPackageEventArgs;
using InstallPackageState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState;
using LogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;
using RelatedOperation = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation;
using RequestState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState;

namespace Brimerel.Bootstrapper.Models
{
    #region Namespace using directives

    using System;

    #endregion

    /// <summary>
    ///   Represents a package in a manifest.
    /// </summary>
    internal sealed class Package : IApplicableItem
    {
      #region Constants

      internal const uint MaxCachingVerifyAttempts = 3;
      internal const uint MaxPackageCachingAttempts = 2;

      #endregion

      #region Fields

      private readonly IList<SelectableItem> m_SelectableItems = new List<SelectableItem>();
      private ManifestPackage m_ManifestPackage;
      private ManifestPackageExtension m_ManifestPackageExtension;
      private PackageImplementation m_ThisPackage;

      #endregion

      #region Constructors

      /// <summary>
      ///   Constructor.
      /// </summary>
      /// <param name = "manifestPackage">Manifest package</param>
      /// <param name="manifestPackageExtension">Manifest package extended attributes</param>
      internal Package(ManifestPackage manifestPackage, ManifestPackageExtension manifestPackageExtension)
      {
        ExtendedAttributes = manifestPackageExtension;
        ManifestPackage = manifestPackage;
        // ManifestPackage must be assigned first, because Result goes through ThisPackage, whose
        // lazy creation reads IsVital from ManifestPackage.
        Result.IsVital = ManifestPackage.IsVital;
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Gets the <see cref="ActionState"/>
      /// </summary>
      public ActionState Action { get { return ThisPackage.Action; } set { ThisPackage.Action = value; } }

      /// <summary>
      /// Gets the ApplyStatus.
      /// </summary>
      public int? ApplyStatus { get { return ThisPackage.ApplyStatus; } set { ThisPackage.ApplyStatus = value; } }

      /// <summary>
      /// Gets the description.
      /// </summary>
      public string Description { get { return ManifestPackage.Description; } }

      /// <summary>
      /// Gets the <see cref="PackageState" />.
      /// </summary>
      public InstallPackageState DetectedState { get { return ThisPackage.DetectedState; } }

      /// <summary>
      /// Gets the display name.
      /// </summary>
      public string DisplayName { get { return ManifestPackage.DisplayName; } }

      /// <summary>
      /// Gets the download size.
      /// </summary>
      internal ulong DownloadSize { get { return ManifestPackage.DownloadSize; } }

      /// <summary>
      /// Gets the error message.
      /// </summary>
      public string ErrorMessage
      {
        // Priority order: the MSI result message, then the message for the current action, then
        // the generic message. The generic message may itself be empty.
        get
        {
          // MSI errors
          if (!string.IsNullOrWhiteSpace(Result.ErrorMessage))
          {
            return Result.ErrorMessage;
          }

          // Apply action errors
          switch (Action)
          {
            // Both upgrade kinds and Patch share the install message, so they never fall back to a
            // separate text of their own.
            case ActionState.Install:
            case ActionState.MajorUpgrade:
            case ActionState.MinorUpgrade:
            case ActionState.Patch:
              if (!string.IsNullOrWhiteSpace(ExtendedAttributes.InstallErrorMessage))
              {
                return ExtendedAttributes.InstallErrorMessage;
              }
              break;

            case ActionState.Repair:
              if (!string.IsNullOrWhiteSpace(ExtendedAttributes.RepairErrorMessage))
              {
                return ExtendedAttributes.RepairErrorMessage;
              }
              break;

            case ActionState.Uninstall:
              if (!string.IsNullOrWhiteSpace(ExtendedAttributes.UninstallErrorMessage))
              {
                return ExtendedAttributes.UninstallErrorMessage;
              }
              break;
          }

          // Return generic error message attribute
          return ExtendedAttributes.ErrorMessage;
        }
      }

      /// <summary>
      /// Gets the size required to acquire the package.
      /// </summary>
      internal ulong EstimatedAcquisitionSize
      {
        // Repair and any other action not listed here count the full package size.
        get
        {
          switch (Action)
          {
            case ActionState.None:

              // "None" (Skip download step) for optional packages due to non-permission for DLL registration
              return ManifestPackage.IsAlwaysCached ? ManifestPackage.PackageSize : 0;

            case ActionState.Uninstall:

              // Bundle and/or package uninstallations require no downloads
              return 0;
          }

          return ManifestPackage.PackageSize;
        }
      }

      /// <summary>
      /// Gets the size required to install the package.
      /// </summary>
      internal ulong EstimatedInstallSize
      {
        get
        {
          // Multiply by a factor of 1.75 to account for several different factors
          var packageLegacySize = 7 * ManifestPackage.PackageSize / 4;

          switch (Action)
          {
            case ActionState.None:
            case ActionState.Uninstall:

              // Uninstalling of bundle and/or package will reclaim any existing installed size
              return 0;

            // With PackageSize 400, an InstalledSize of 500 reports 700, while an InstalledSize of
            // 900 reports 900.
            default:

              // Update estimated installed size if current installed size less than legacy settings
              return ManifestPackage.InstalledSize <= packageLegacySize
                       ? packageLegacySize
                       : ManifestPackage.InstalledSize;
          }
        }
      }

      /// <summary>
      /// Gets or sets the flag if the executed file is being in use.
      /// </summary>
      internal bool ExecutedFilesInUse { get { return ThisPackage.ExecutedFilesInUse; } set { ThisPackage.ExecutedFilesInUse = value; } }

      /// <summary>
      /// Gets the <see cref="ManifestPackageExtension" />.
      /// </summary>
      public ManifestPackageExtension ExtendedAttributes { get { return m_ManifestPackageExtension; } private set { m_ManifestPackageExtension = value; } }

      /// <summary>
      /// Gets the formatted display name.
      /// </summary>
      public string FormattedDisplayName
      {
        get
        {
          return !string.IsNullOrEmpty(ExtendedAttributes.FormattedDisplayName)
                   ? ExtendedAttributes.FormattedDisplayName
                   : DisplayName;
        }
      }

      /// <summary>
      /// Gets or sets if the target MSI product is present on the machine.
      /// </summary>
      internal bool HasTargetMsi
      {
        get
        {
          // Non-MSP packages always report true, whatever was stored through the setter.
          return PackageType != PackageType.Msp
                 || ThisPackage.HasTargetMsi;
        }
        set
        {
          ThisPackage.HasTargetMsi = value;
        }
      }

      /// <summary>
      /// Gets the identifier from the <see cref="ManifestPackage"/>.
      /// </summary>
      public string Id { get { return ManifestPackage.Package; } }

      /// <summary>
      /// Determines whether the instance is applicable 
      /// </summary>
      public bool IsApplicable
      {
        get
        {
          // Only an MSP with PatchMustBeApplicable set needs a detected target MSI to be
          // applicable.
          return PackageType != PackageType.Msp
                 || !PatchMustBeApplicable
                 || HasTargetMsi;
        }
      }

      /// <summary>
      /// Gets whether the instance is configuration package 
      /// </summary>
      public bool IsConfigurationPackage { get { return ExtendedAttributes.IsConfigurationPackage; } }

      /// <summary>
      /// Gets if the package was detected as absent.
      /// </summary>
      public bool IsDetectedAsAbsent { get { return DetectedState == InstallPackageState.Absent; } }

      /// <summary>
      /// Gets if the package was detected as obsolete.
      /// </summary>
      internal bool IsDetectedAsObsolete { get { return DetectedState == InstallPackageState.Obsolete; } }

      /// <summary>
      /// Gets if the package was detected as present.
      /// </summary>
      public bool IsDetectedAsPresent { get { return DetectedState == InstallPackageState.Present; } }

      /// <summary>
      /// Gets if the package was detected to be related.
      /// </summary>
      public bool IsDetectedAsRelated
      {
        get
        {
          return
            IsDowngradeDetected
            || IsUpgradeDetected;
        }
      }

      /// <summary>
      /// Gets if the package was detected as superseded.
      /// </summary>
      internal bool IsDetectedAsSuperseded { get { return DetectedState == InstallPackageState.Superseded; } }

      /// <summary>
      /// Gets if a downgrade was detected.
      /// </summary>
      internal bool IsDowngradeDetected { get { return RelatedOperation == RelatedOperation.Downgrade; } }

      /// <summary>
      /// Gets if install condition is true.
      /// </summary>
      internal bool IsInstallConditionTrue { get { return ManifestPackage.InstallCondition.ConditionIsTrue(); } }

      /// <summary>
      /// Gets whether the package is permanent.
      /// </summary>
      internal bool IsPermanent
      {
        get
        {
          return ManifestPackage.Permanent;
        }
      }

      /// <summary>
      /// Determines whether the package is repairable.
      /// </summary>
      public bool IsRepairable { get { return !ExtendedAttributes.SuppressRepair; } }

      /// <summary>
      /// Gets whether the instance is selectable.
      /// </summary>
      internal bool IsSelectable { get { return SelectableItems.Any(); } }

      /// <summary>
      /// Gets whether one of the selectable items is selected or deselected.
      /// </summary>
      internal bool IsSelected { get { return SelectableItems.Any(item => item.IsSelected); } }

      /// <summary>
      /// Gets or sets the flag if package is being rolled back.
      /// </summary>
      public bool IsRollback {  get { return ThisPackage.IsRollback; } set { ThisPackage.IsRollback = value; } }

      /// <summary>
      /// Gets if an upgrade was detected.
      /// </summary>
      public bool IsUpgradeDetected { get { return RelatedOperation == RelatedOperation.MajorUpgrade || RelatedOperation == RelatedOperation.MinorUpdate; } }

      /// <summary>
      /// Gets the flag if package is vital.
      /// </summary>
      public bool IsVital { get { return ManifestPackage.IsVital; } }

      private ManifestPackage ManifestPackage { get { return m_ManifestPackage; } set { m_ManifestPackage = value; } }

      /// <summary>
      ///   Gets the number of times that the package has been attempted to be cached.
      /// </summary>
      internal uint PackageCachingAttempts { get { return ThisPackage.PackageCachingAttempts; } set { ThisPackage.PackageCachingAttempts = value; } }

      /// <summary>
      /// Gets the <see cref="PackageType" />.
      /// </summary>
      public PackageType PackageType { get { return ManifestPackage.PackageType; } }

      /// <summary>
      /// Gets if an existing patch must be newer.
      /// </summary>
      internal bool PatchMustBeApplicable { get { return ExtendedAttributes.PatchMustBeApplicable; } }

      /// <summary>
      ///   Gets the number of times that the manifest payloads of the package have been attempted to be cached.
      /// </summary>
      internal uint PayloadCachingAttempts { get { return ThisPackage.PayloadCachingAttempts; } set { ThisPackage.PayloadCachingAttempts = value; } }

      /// <summary>
      /// Gets the product code.
      /// </summary>
      public Guid ProductCode { get { return ManifestPackage.ProductCode; } }

      /// <summary>
      /// Gets/sets the planned state.
      /// </summary>
      public RequestState PlannedState { get { return ThisPackage.PlannedState; } set { ThisPackage.PlannedState = value; } }

      /// <summary>
      /// Gets the related operation.
      /// </summary>
      public RelatedOperation RelatedOperation { get { return ThisPackage.RelatedOperation; } }

      /// <summary>
      /// Gets the <see cref="IBurnResult"/>
      /// </summary>
      public IBurnResult Result { get { return ThisPackage.Result; } }

      /// <summary>
      /// Gets the opposite of the <see cref="ActionState"/> or ActionState.None if no rollback is required. 
      /// </summary>
      public ActionState RollbackAction { get { return ThisPackage.RollbackAction; } set { ThisPackage.RollbackAction = value; } }

      /// <summary>
      /// Gets the selectable items in contained.
      /// </summary>
      internal IList<SelectableItem> SelectableItems { get { return m_SelectableItems; } }

      /// <summary>
      /// Lazily creates fresh phase state whenever the field is null. Reset depends on this:
      /// assigning null and then reading gives a new instance with Result.IsVital already set.
      /// </summary>
      private PackageImplementation ThisPackage { get { return m_ThisPackage ?? (m_ThisPackage = new PackageImplementation(IsVital)); } set { m_ThisPackage = value; } }

      /// <summary>
      /// Gets the upgrade code.
      /// </summary>
      internal Guid UpgradeCode { get { return ManifestPackage.UpgradeCode; } }

      /// <summary>
      /// Gets the product version.
      /// </summary>
      public Version Version { get { return ManifestPackage.Version; } }

      /// <summary>
      /// Gets the identifiers of virtual packages being replaced. Allows different updates to specific ID's.
      /// </summary>
      public IEnumerable<string> VirtualPackageIds
      {
        get
        {
          // Falls back to the package's own Id when no virtual IDs are configured, so callers
          // always get at least one entry.
          return ExtendedAttributes.VirtualPackageIds.Any() ? ExtendedAttributes.VirtualPackageIds : new[] { Id };
        }
      }

      #endregion

      #region Public Methods and Operators

      /// <summary>
      /// Adds a related MSI package (ExePackage).
      /// </summary>
      /// <param name="eventArgs"></param>
      internal void AddRelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs)
      {
        // Related packages only affect RelatedOperation if they are added before SetDetectedState
        // computes it for a state other than Present or Obsolete.
        ThisPackage.RelatedMsiPackages.Add(new RelatedMsiPackage(eventArgs));
      }

      /// <summary>
      /// Gets the related operation.
      /// </summary>
      /// <returns>THe <see cref="RelatedOperation"/> related to the associated UpgradeCode.</returns>
      private RelatedOperation GetRelatedOperation()
      {
        // An empty upgrade code means there are no related products to match, so the result is
        // always None.
        if (Guid.Empty.Equals(UpgradeCode))
        {
          ChromeleonBa.Logger.Log(LogLevel.Standard, "[RelatedOperation] Package is not a MSI package, nothing to do");
          return RelatedOperation.None;
        }

        // No related packages
        if (!ThisPackage.RelatedMsiPackages.Any())
        {
          ChromeleonBa.Logger.Log(LogLevel.Standard,
                                  string.Format("[RelatedOperation] No related MSI packages present, Requesting: {0}", RelatedOperation.None));
          return RelatedOperation.None;
        }

        var relatedOperation = RelatedOperation.None;

        // Once a Downgrade is found the loop stops and Downgrade wins. Otherwise the last matching
        // package's operation is kept.
        foreach (var relatedMsiPackage in ThisPackage.RelatedMsiPackages)
        {
          try
          {
            if (relatedOperation == RelatedOperation.Downgrade)
            {
              break;
            }

            if (!relatedMsiPackage.IsTargetMsi(UpgradeCode))
            {
              ChromeleonBa.Logger.Log(LogLevel.Standard,
                                      string.Format("[RelatedOperation] Package is not targeting ProductCode: {0} ({1}), skipping", relatedMsiPackage.ProductCode, relatedMsiPackage.ProductName));

              continue;
            }

            ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[RelatedOperation] Package is targeting ProductCode: {0} ({1}), Operation: {2}", relatedMsiPackage.ProductCode, relatedMsiPackage.ProductName, relatedMsiPackage.RelatedOperation));

            relatedOperation = relatedMsiPackage.RelatedOperation;
          }
          catch (Exception ex)
          {
            ChromeleonBa.Logger.LogError(string.Format("[{0}]", Id), ex);
          }
        }

        ChromeleonBa.Logger.Log(LogLevel.Standard,
                                string.Format("[RelatedOperation] Requesting: {0}", relatedOperation));

        return relatedOperation;
      }

      /// <summary>
      /// Determines whether the value matches the instance.
      /// </summary>
      /// <param name = "value"></param>
      /// <returns>True if the value matches the instance.</returns>
      public bool IsMatch(string value)
      {
        // Ordinal, case-sensitive comparison. A null value returns false.
        return Id.Equals(value, StringComparison.Ordinal);
      }

      /// <summary>
      /// Resets the package to be use in a new phase.
      /// </summary>
      /// <param name="phase">The <see cref="BurnPhase"/> phase.</param>
      public void Reset(BurnPhase phase)
      {
        // Keep the old instance, because assigning null below makes the next read of ThisPackage
        // create a new one.
        var previousPackage = ThisPackage;

        switch (phase)
        {
          case BurnPhase.Apply:

            // Apply keeps the detect and plan results. It drops the result, ApplyStatus, caching
            // attempt counters, files-in-use and rollback flags, and the related MSI list.
            ThisPackage = null;

            ThisPackage.Action = previousPackage.Action;
            ThisPackage.HasTargetMsi = previousPackage.HasTargetMsi;
            ThisPackage.DetectedState = previousPackage.DetectedState;
            ThisPackage.PlannedState = previousPackage.PlannedState;
            ThisPackage.RelatedOperation = previousPackage.RelatedOperation;
            ThisPackage.RollbackAction = previousPackage.RollbackAction;

            break;
          
          case BurnPhase.Detect:

            // Detect starts from scratch and also clears every selection, so detection reselects
            // from the new state.
            ThisPackage = null;

            SelectableItems.ToList().ForEach(value => value.IsSelected = false);
            break;

          case BurnPhase.Plan:

            // Plan keeps only the detect results. Planned state, action and rollback action are
            // recomputed by planning.
            ThisPackage = null;

            ThisPackage.HasTargetMsi = previousPackage.HasTargetMsi;
            ThisPackage.DetectedState = previousPackage.DetectedState;
            ThisPackage.RelatedOperation = previousPackage.RelatedOperation;

            break;
        }
      }

      /// <summary>
      /// Sets the <see cref="DetectedState"/>.
      /// </summary>
      /// <param name="state">The detected <see cref="PackageState"/>.</param>
      internal void SetDetectedState(InstallPackageState state)
      {
        // Returning early also skips recomputing RelatedOperation and refreshing selectable items.
        // This includes a first call that passes the default value a fresh instance starts with.
        if (state == ThisPackage.DetectedState)
        {
          return;
        }

        ThisPackage.DetectedState = state;

        switch (ThisPackage.DetectedState)
        {
          // For Obsolete and Present the related list is discarded and the operation is fixed.
          // Related packages added earlier are lost for any later state change in this phase.
          case InstallPackageState.Obsolete:
            ChromeleonBa.Logger.Log(LogLevel.Standard,
                                    string.Format("[RelatedOperation] State: {0}, Requesting: {1}", state,
                                                  RelatedOperation.Downgrade));
            ThisPackage.RelatedMsiPackages.Clear();
            ThisPackage.RelatedOperation = RelatedOperation.Downgrade;
            break;

          case InstallPackageState.Present:
            ChromeleonBa.Logger.Log(LogLevel.Standard,
                                    string.Format("[RelatedOperation] State: {0}, Requesting: {1}", state,
                                                  RelatedOperation.None));
            ThisPackage.RelatedMsiPackages.Clear();
            ThisPackage.RelatedOperation = RelatedOperation.None;
            break;

          default:
            ThisPackage.RelatedOperation = GetRelatedOperation();
            break;
        }

        ChromeleonBa.Logger.Log(LogLevel.Standard,
                                string.Format(
                                  "[Package] State: {0}, RelatedOperation: {1}, IsDetectedAsPresent: {2}, IsDetectedAsRelated: {3}, ExtendedDetectCondition: {4}, IsDetected: {5}",
                                  DetectedState, RelatedOperation, IsDetectedAsPresent, IsDetectedAsRelated,
                                  ExtendedAttributes.IsExtendedDetectConditionTrue,
                                  IsDetectedAsPresent || IsDetectedAsRelated ||
                                  ExtendedAttributes.IsExtendedDetectConditionTrue));

        ChromeleonBa.Logger.Log(LogLevel.Standard, "[Package] Updating selectable items");

        // Runs last, so items are updated only after DetectedState and RelatedOperation are both
        // set.
        SelectableItems.ToList().ForEach(item => item.SelectFromDetectedState());
      } // SetDetectedState()

      #endregion

      #region Methods

      /// <summary>
      /// Holds the phase dependent state of a package.
      /// </summary>
      private sealed class PackageImplementation
      {

        #region Fields

        private InstallPackageState m_PackageState;
        private RequestState m_PlannedState;
        private IList<RelatedMsiPackage> m_RelatedMsiPackages;
        private RelatedOperation m_RelatedOperation;
        private IBurnResult m_Result;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isVital">Flag if package is vital.</param>
        internal PackageImplementation(bool isVital)
        {
          // Reading Result here creates the result object, so it exists with the vital flag before
          // any caller touches it.
          Result.IsVital = isVital;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the <see cref="ActionState"/>
        /// </summary>
        internal ActionState Action { get; set; }

        /// <summary>
        /// Gets the ApplyStatus.
        /// </summary>
        internal int? ApplyStatus { get; set; }

        /// <summary>
        /// Gets the package state.
        /// </summary>
        internal InstallPackageState DetectedState { get { return m_PackageState; } set { m_PackageState = value; } }

        /// <summary>
        /// Gets or sets the flag if the executed file is being in use.
        /// </summary>
        internal bool ExecutedFilesInUse { get; set; }

        /// <summary>
        /// Gets the flag if package has target MSI product.
        /// </summary>
        internal bool HasTargetMsi { get; set; }

        /// <summary>
        /// Gets or sets the flag if package is being rolled back.
        /// </summary>
        internal bool IsRollback { get; set; }

        /// <summary>
        /// Gets any planned package state.
        /// </summary>
        internal RequestState PlannedState { get { return m_PlannedState; } set { m_PlannedState = value; } }

        /// <summary>
        ///   Gets the number of times that the package has been attempted to be cached.
        /// </summary>
        internal uint PackageCachingAttempts { get; set; }

        /// <summary>
        ///   Gets the number of times that the manifest payloads of the package have been attempted to be cached.
        /// </summary>
        internal uint PayloadCachingAttempts { get; set; }
        

        /// <summary>
        /// Gets the related packages.
        /// </summary>
        internal IList<RelatedMsiPackage> RelatedMsiPackages
        {
          get { return m_RelatedMsiPackages ?? (m_RelatedMsiPackages = new List<RelatedMsiPackage>()); }
        }

        /// <summary>
        /// Gets the related operation.
        /// </summary>
        internal RelatedOperation RelatedOperation { get { return m_RelatedOperation; } set { m_RelatedOperation = value; } }

        /// <summary>
        /// Gets the <see cref="IBurnResult"/>
        /// </summary>
        internal IBurnResult Result { get { return m_Result ?? (m_Result = new ApplicableItemResult()); } }

        /// <summary>
        /// Gets the opposite of the <see cref="ActionState"/> or ActionState.None if no rollback is required. 
        /// </summary>
        internal ActionState RollbackAction { get; set; }

        #endregion
        
      }

      /// <summary>
      /// Represents a related MSI package.
      /// </summary>
      private sealed class RelatedMsiPackage
      {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="eventArgs">The details of the DetectRelatedMsiPackageEventArgs</param>
        internal RelatedMsiPackage(DetectRelatedMsiPackageEventArgs eventArgs)
        {
          PerMachine = eventArgs.PerMachine;
          ProductCode = eventArgs.ProductCode;
          RelatedOperation = eventArgs.Operation;
          Version = eventArgs.Version;
        }

        #region Internal Properties

        /// <summary>
        /// Gets the flag if the product is deployed per machine.
        /// </summary>
        internal bool PerMachine { get; private set; }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        internal string ProductCode { get; private set; }

        /// <summary>
        /// Gets the product name from attached installation instance if present.
        /// </summary>
        internal string ProductName
        {
          get
          {
            try
            {
              // No installation, or any failure reading it, gives an empty name rather than an
              // exception.
              var currentProductInstallation = ThisProductInstallation;
              return currentProductInstallation == null ? string.Empty : currentProductInstallation.ProductName;
            }
            catch (Exception)
            {
              return string.Empty;
            }
          }
        }

        /// <summary>
        /// Gets the publisher from attached installation instance if present.
        /// </summary>
        internal string Publisher
        {
          get
          {
            try
            {
              var currentProductInstallation = ThisProductInstallation;
              return currentProductInstallation == null ? string.Empty : currentProductInstallation.Publisher;
            }
            catch (Exception)
            {
              return string.Empty;
            }
          }
        }      

        /// <summary>
        /// Gets the related operation.
        /// </summary>
        internal RelatedOperation RelatedOperation { get; private set; }

        /// <summary>
        /// Gets the <see cref="ProductInstallation"/> instance.
        /// </summary>
        private ProductInstallation ThisProductInstallation
        {
          get
          {
            ProductInstallation productInstallation;

            try
            {
              // Only a successful lookup is cached. A bad ProductCode yields null and the parse is
              // retried on every access.
              productInstallation =
                m_ThisProductInstallation ??
                (m_ThisProductInstallation = new ProductInstallation(Guid.Parse(ProductCode).ToString("B").ToUpperInvariant()));
            }
            catch (Exception)
            {
              productInstallation = null;
            }

            return productInstallation;
          }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        internal Version Version { get; private set; }

        #endregion

        #region Fields

        private ProductInstallation m_ThisProductInstallation;

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks if the instance is targeting a specific <see cref="Guid"/>.
        /// </summary>
        /// <param name="upgradeCode">The <see cref="Guid"/> to test</param>
        /// <returns>True if the instance is targeting the specific<see cref="Guid"/>.</returns>
        internal bool IsTargetMsi(Guid upgradeCode)
        {
          // GUIDs are compared after parsing, so case and brace format don't matter. Null and
          // not-installed entries are ignored. A malformed code throws to the caller.
          return
            ProductInstallation
              .GetRelatedProducts(upgradeCode.ToString("B").ToUpperInvariant())
              .Any(value =>
                   value != null
                   && value.IsInstalled
                   && Guid.Parse(value.ProductCode).Equals(Guid.Parse(ProductCode)));
        }

        #endregion
      }

      #endregion
    } // class Package
}
