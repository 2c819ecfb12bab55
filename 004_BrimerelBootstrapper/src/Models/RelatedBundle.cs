/*
 * Presents a bundle reported by the engine's related-bundle detection through the IApplicableItem
 * interface. The constructor copies detection data from the event arguments into a private
 * RelatedBundleImplementation. Most properties read from it or write through to it; others are
 * fixed, such as the Present detected state and the Bundle package type. Reset replaces the inner
 * object when the Plan or Apply phase starts, keeping only the detection data (plus the plan
 * choices for Apply), so status and results from an earlier pass do not carry over.
 */
namespace Brimerel.Bootstrapper.Models
{
  using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using Brimerel.Bootstrapper.BootstrapperApplicationData;
  using Brimerel.Bootstrapper.Interfaces;
  using Brimerel.Bootstrapper.Properties;
  using Brimerel.Bootstrapper.Utilities;

  internal sealed class RelatedBundle : IApplicableItem
  {
    public int? ApplyStatus
    {
      get { return ThisRelatedBundle.ApplyStatus; }
      set { ThisRelatedBundle.ApplyStatus = value; }
    }
    public ActionState Action
    {
      get { return ThisRelatedBundle.Action; }
      // Action is derived from RelatedOperation inside the implementation, so assignments here are
      // ignored.
      set { }
    }
    public string Description
    {
      get { return DisplayName; }
    }
    public PackageState DetectedState
    {
      // Related bundles are always reported as present, so IsDetectedAsPresent is always true and
      // IsDetectedAsAbsent always false.
      get { return PackageState.Present; }
    }
    public string DisplayName
    {
      get { return ThisRelatedBundle.DisplayName; }
    }
    public string ErrorMessage
    {
      get { return Result.ErrorMessage; }
    }
    public ManifestPackageExtension ExtendedAttributes
    {
      // Created empty on first read; nothing in this class fills it.
      get { return m_ManifestPackageExtension ?? (m_ManifestPackageExtension = new ManifestPackageExtension()); }
    }
    public string FormattedDisplayName
    {
      get { return DisplayName; }
    }
    public string Id
    {
      // Id is the raw product code string from detection; ProductCode below is its parsed Guid.
      get { return ThisRelatedBundle.ProductCode; }
    }
    public bool IsApplicable
    {
      get { return true; }
    }
    public bool IsConfigurationPackage
    {
      get { return false; }
    }
    public bool IsDetectedAsAbsent
    {
      get { return !IsDetectedAsPresent; }
    }
    public bool IsDetectedAsPresent
    {
      get { return DetectedState == PackageState.Present; }
    }
    public bool IsDetectedAsRelated
    {
      get { return true; }
    }
    public bool IsRepairable
    {
      // Either every related bundle is repairable or none is, depending on the bundle
      // configuration's IsRepairOfParentBundleAllowed setting.
      get { return ChromeleonBa.Burn.BundleConfiguration.IsRepairOfParentBundleAllowed; }
    }
    public bool IsRollback
    {
      get { return ThisRelatedBundle.IsRollback; }
      set { ThisRelatedBundle.IsRollback = value; }
    }
    public bool IsUpgradeDetected
    {
      // True only for the MajorUpgrade and MinorUpdate operations.
      get { return this.RelatedOperation == RelatedOperation.MajorUpgrade || this.RelatedOperation == RelatedOperation.MinorUpdate; }
    }
    public bool IsVital
    {
      get { return ThisRelatedBundle.Result.IsVital; }
    }
    public PackageType PackageType
    {
      get { return PackageType.Bundle; }
    }
    internal bool PerMachine
    {
      get { return ThisRelatedBundle.PerMachine; }
    }
    public RequestState PlannedState
    {
      get { return ThisRelatedBundle.PlannedState; }
      set { ThisRelatedBundle.PlannedState = value; }
    }
    public Guid ProductCode
    {
      get
      {
        try
        {
          // A product code that is not a GUID is logged as an error on each read and yields
          // Guid.Empty.
          return Guid.Parse(ThisRelatedBundle.ProductCode);
        }
        catch (Exception exception)
        {
          ChromeleonBa.Logger.LogError(string.Format(CultureInfo.InvariantCulture, "[Related Bundle] Could not parse ProductCode: {0}", ThisRelatedBundle.ProductCode), exception);
          return Guid.Empty;
        }
      }
    }
    public RelatedOperation RelatedOperation
    {
      get { return ThisRelatedBundle.RelatedOperation; }
    }
    public IEnumerable<string> RelatedPackages
    {
      get { return Enumerable.Empty<string>(); }
    }
    internal RelationType RelationType
    {
      get { return ThisRelatedBundle.RelationType; }
    }
    public IBurnResult Result
    {
      get { return ThisRelatedBundle.Result; }
    }
    public ActionState RollbackAction
    {
      get { return ThisRelatedBundle.RollbackAction; }
      set { ThisRelatedBundle.RollbackAction = value; }
    }
    internal string Tag
    {
      get { return ThisRelatedBundle.Tag; }
    }
    private RelatedBundleImplementation ThisRelatedBundle
    {
      // Created on first use, which lets the constructor assign through this property without
      // creating the object first.
      get { return m_ThisRelatedBundle ?? (m_ThisRelatedBundle = new RelatedBundleImplementation()); }
      set { m_ThisRelatedBundle = value; }
    }
    public Version Version
    {
      get { return ThisRelatedBundle.Version; }
    }
    public IEnumerable<string> VirtualPackageIds
    {
      get { return Enumerable.Empty<string>(); }
    }
    public RelatedBundle(DetectRelatedBundleEventArgs eventArgs)
    {
      // A null argument throws before any value is copied.
      if (eventArgs == null)
      {
        throw new NullReferenceException("eventArgs");
      }

      // Only these six detection values are copied; the planned state, rollback data, apply status
      // and result start at their defaults.
      ThisRelatedBundle.RelatedOperation = eventArgs.Operation;
      ThisRelatedBundle.PerMachine = eventArgs.PerMachine;
      ThisRelatedBundle.ProductCode = eventArgs.ProductCode;
      ThisRelatedBundle.RelationType = eventArgs.RelationType;
      ThisRelatedBundle.Tag = eventArgs.BundleTag;
      ThisRelatedBundle.Version = eventArgs.Version;
    }

    /// <summary>
    /// The value is parsed as a GUID, so differences such as braces or letter case do not affect
    /// the match; a value that fails to parse returns false instead of throwing.
    /// </summary>
    public bool IsMatch(string value)
    {
      try
      {
        return ProductCode.Equals(Guid.Parse(value));
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Phases other than Plan and Apply leave the state untouched.
    /// </summary>
    public void Reset(BurnPhase phase)
    {
      switch (phase)
      {
        case BurnPhase.Plan:
          // The initializer reads the current instance, and the property is reassigned only after
          // the new object is built. Entering Plan keeps only the detection data; PlannedState,
          // RollbackAction, IsRollback, ApplyStatus and Result start over.
          ThisRelatedBundle = new RelatedBundleImplementation
          {
            RelatedOperation = ThisRelatedBundle.RelatedOperation,
            PerMachine = ThisRelatedBundle.PerMachine,
            ProductCode = ThisRelatedBundle.ProductCode,
            RelationType = ThisRelatedBundle.RelationType,
            Tag = ThisRelatedBundle.Tag,
            Version = ThisRelatedBundle.Version
          };
          break;
        case BurnPhase.Apply:
          // Entering Apply also keeps PlannedState and RollbackAction, so plan decisions survive
          // while IsRollback, ApplyStatus and Result start over.
          ThisRelatedBundle = new RelatedBundleImplementation
            {
              RelatedOperation = ThisRelatedBundle.RelatedOperation,
              PerMachine = ThisRelatedBundle.PerMachine,
              PlannedState = ThisRelatedBundle.PlannedState,
              ProductCode = ThisRelatedBundle.ProductCode,
              RelationType = ThisRelatedBundle.RelationType,
              RollbackAction = ThisRelatedBundle.RollbackAction,
              Tag = ThisRelatedBundle.Tag,
              Version = ThisRelatedBundle.Version
            };
          break;
      }
    }

    private ManifestPackageExtension m_ManifestPackageExtension;
    private RelatedBundleImplementation m_ThisRelatedBundle;

    private sealed class RelatedBundleImplementation
    {
      internal int? ApplyStatus { get; set; }
      /// <summary>
      /// Maps the detected operation to an action. MinorUpdate becomes MinorUpgrade and Remove
      /// becomes Uninstall; any operation not listed, including None, yields ActionState.None.
      /// </summary>
      internal ActionState Action
      {
        get
        {
          switch (RelatedOperation)
          {
            case RelatedOperation.Install:
              return ActionState.Install;
            case RelatedOperation.MajorUpgrade:
              return ActionState.MajorUpgrade;
            case RelatedOperation.MinorUpdate:
              return ActionState.MinorUpgrade;
            case RelatedOperation.Remove:
              return ActionState.Uninstall;
            case RelatedOperation.Repair:
              return ActionState.Repair;
            default:
              return ActionState.None;
          }
        }
      }
      internal string DisplayName
      {
        // Built from the localized RelatedBundleVersionFormat resource with the bundle tag and
        // version.
        get { return LocalizationHelper.FormatLocalized(Resources.RelatedBundleVersionFormat, Tag, Version); }
      }
      internal bool IsRollback { get; set; }
      internal bool PerMachine { get; set; }
      internal RequestState PlannedState { get; set; }
      internal string ProductCode { get; set; }
      internal RelatedOperation RelatedOperation { get; set; }
      internal RelationType RelationType { get; set; }
      internal IBurnResult Result
      {
        // Created on first read, so an implementation that Reset has replaced starts with a fresh
        // result.
        get { return m_Result ?? (m_Result = new ApplicableItemResult()); }
      }
      internal ActionState RollbackAction { get; set; }
      internal string Tag { get; set; }
      internal Version Version { get; set; }
      private IBurnResult m_Result;
    }
  }
}
