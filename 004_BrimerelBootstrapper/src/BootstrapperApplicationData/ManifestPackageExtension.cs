/*
 * Holds one package's extension data from the manifest. The XML serializer fills the public
 * attributes as raw strings, and the internal properties interpret them each time they are read;
 * nothing is cached. Text goes through the Format extension and simple flags through IsYes. Some
 * flags accept either a yes value or a condition checked with ConditionIsTrue, restart behaviour
 * is matched against "force" or "defer", and virtual package IDs are split from a
 * semicolon-separated list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  // This class needs to be public for serializing it from its XML representation.
    public sealed class ManifestPackageExtension {
    // These properties need to be public for serializing them from their
    // XML representation.
    [XmlAttribute]
    public string PackageId { get; set; }

      // These variables will be set via XML deserialization.  They need to remain
      // public since this is enforced by the XML serializer.
      #region Raw xml content
      [XmlAttribute("ErrorMessage")]
    public string RawErrorMessage { get; set; }

    [XmlAttribute("ExtendedDetectCondition")]
    public string RawExtendedDetectCondition { get; set; }

    [XmlAttribute("FormattedDisplayName")]
    public string RawFormattedDisplayName { get; set; }

    [XmlAttribute("InstallErrorMessage")]
    public string RawInstallErrorMessage { get; set; }

    [XmlAttribute("IsConfigurationPackage")]
    public string RawIsConfigurationPackage { get; set; }

    [XmlAttribute("IsInternalPackage")]
    public string RawIsInternalPackage { get; set; }

    [XmlAttribute("PatchMustBeApplicable")]
    public string RawPatchMustBeApplicable { get; set; }

    [XmlAttribute("ProvidesProgress")]
    public string RawProvidesProgress { get; set; }

    [XmlAttribute("RepairErrorMessage")]
    public string RawRepairErrorMessage { get; set; }

    [XmlAttribute("RestartBehavior")]
    public string RawRestartBehavior { get; set; }

    [XmlAttribute("SuppressRepair")]
    public string RawSuppressRepair { get; set; }

    [XmlAttribute("UninstallErrorMessage")]
    public string RawUninstallErrorMessage { get; set; }

    [XmlAttribute("UsesCustomInstallFolder")]
    public string RawUsesCustomInstallFolder { get; set; }

    [XmlAttribute("VirtualPackageIds")]
    public string RawVirtualPackageIds { get; set; }
    #endregion

    [XmlIgnore]
    internal string ErrorMessage
    {
      // Formats the raw attribute on every read, so nothing is stored between calls.
      get { return RawErrorMessage.Format(); }
    }

    [XmlIgnore]
    internal bool ForceImmediateRestart
    {
      // ForceImmediateRestart and SuppressImmediateRestart both read the same RestartBehavior
      // attribute, compared against "force" and "defer" respectively.
      get { return RawRestartBehavior.IsMatch("force"); }
    }

    [XmlIgnore]
    internal string FormattedDisplayName
    {
      get { return RawFormattedDisplayName.Format(); }
    }

    [XmlIgnore]
    internal string InstallErrorMessage
    {
      get { return RawInstallErrorMessage.Format(); }
    }

    [XmlIgnore]
    internal bool IsConfigurationPackage
    {
      get { return RawIsConfigurationPackage.IsYes(); }
    }

    [XmlIgnore]
    internal bool IsExtendedDetectConditionTrue
    {
      // The blank check runs first, so a missing or whitespace-only condition gives false without
      // ever calling ConditionIsTrue.
      get { return !string.IsNullOrWhiteSpace(RawExtendedDetectCondition) && RawExtendedDetectCondition.ConditionIsTrue(); }
    }

    [XmlIgnore]
    internal bool IsInternalPackage
    {
      // A configuration package counts as internal even when its IsInternalPackage attribute is
      // absent or not yes.
      get { return IsConfigurationPackage || RawIsInternalPackage.IsYes(); }
    }

    [XmlIgnore]
    internal bool PatchMustBeApplicable
    {
      // Because && binds tighter than ||, this is IsYes() || (not blank && ConditionIsTrue()): a
      // yes value short-circuits, and otherwise the attribute text is checked as a condition.
      // SuppressRepair and UsesCustomInstallFolder use the same pattern.
      get { return RawPatchMustBeApplicable.IsYes() || !string.IsNullOrWhiteSpace(RawPatchMustBeApplicable) && RawPatchMustBeApplicable.ConditionIsTrue(); }
    }

    [XmlIgnore]
    internal bool ProvidesProgress
    {
      get { return RawProvidesProgress.IsYes(); }
    }

    [XmlIgnore]
    internal string RepairErrorMessage
    {
      get { return RawRepairErrorMessage.Format(); }
    }

    [XmlIgnore]
    internal bool SuppressImmediateRestart
    {
      get { return RawRestartBehavior.IsMatch("defer"); }
    }

    [XmlIgnore]
    internal bool SuppressRepair
    {
      get { return RawSuppressRepair.IsYes() || !string.IsNullOrWhiteSpace(RawSuppressRepair) && RawSuppressRepair.ConditionIsTrue(); }
    }

    [XmlIgnore]
    internal string UninstallErrorMessage
    {
      get { return RawUninstallErrorMessage.Format(); }
    }

    [XmlIgnore]
    internal bool UsesCustomInstallFolder
    {
      get { return RawUsesCustomInstallFolder.IsYes() || !string.IsNullOrWhiteSpace(RawUsesCustomInstallFolder) && RawUsesCustomInstallFolder.ConditionIsTrue(); }
    }

    [XmlIgnore]
    internal IEnumerable<string> VirtualPackageIds
    {
      // Null or blank text gives an empty sequence. RemoveEmptyEntries drops empty segments, so
      // "a;;b" gives "a" and "b". Entries are not trimmed, so "a; b" gives "a" and " b".
      get { return !string.IsNullOrWhiteSpace(RawVirtualPackageIds) ? RawVirtualPackageIds.Split(new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries) : Enumerable.Empty<string>(); }
    }
  }
}
