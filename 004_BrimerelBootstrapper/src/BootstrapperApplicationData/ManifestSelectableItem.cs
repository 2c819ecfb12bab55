/*
 * Represents one selectable entry from the manifest. It is tied to a selection group by
 * SelectionGroupId and to packages by a semicolon-separated ID list. Raw attribute strings come
 * from XmlSerializer, and the internal properties format text, read the yes flag, and parse the ID
 * list and the default install state on every access. A parse failure is logged with the item Id
 * and replaced by an empty list or RequestState.None instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  public sealed class ManifestSelectableItem {
    // These variables will be set via XML deserialization.  They need to remain
    // public since this is enforced by the XML serializer.
    #region Raw strings
    [XmlAttribute("AllPackagesRequired")]
    public string RawAllPackagesRequired { get; set; }

    [XmlAttribute("Description")]
    public string RawDescription { get; set; }

    [XmlAttribute("DisplayName")]
    public string RawDisplayName { get; set; }

    [XmlAttribute]
    public string Id { get; set; }

    [XmlAttribute("Label")]
    public string RawLabel { get; set; }

    [XmlAttribute("PackageIds")]
    public string RawPackageIds { get; set; }

    [XmlAttribute("DefaultInstallState")]
    public string RawRequestState { get; set; }

    [XmlAttribute]
    public string SelectionGroupId { get; set; }

    [XmlAttribute("ShortName")]
    public string ShortName { get; set; }
    #endregion

    [XmlIgnore]
    internal bool AllPackagesRequired
    {
      get { return RawAllPackagesRequired.IsYes(); }
    }

    [XmlIgnore]
    internal string Description
    {
      get { return RawDescription.Format(); }
    }

    [XmlIgnore]
    internal string DisplayName
    {
      get { return RawDisplayName.Format(); }
    }

    [XmlIgnore]
    internal bool IsNone
    {
      // True when the ID list is missing or empty, including text made only of separators such as
      // ";;".
      get { return !PackageIds.Any(); }
    }

    [XmlIgnore]
    internal string Label
    {
      get { return RawLabel.Format(); }
    }

    [XmlIgnore]
    internal IEnumerable<string> PackageIds
    {
      get
      {
        try
        {
          // Empty segments are dropped, but entries are not trimmed.
          return !string.IsNullOrEmpty(RawPackageIds) ? RawPackageIds.Split(s_PackageSeparator, StringSplitOptions.RemoveEmptyEntries) : Enumerable.Empty<string>();
        }
        catch (Exception exception)
        {
          ChromeleonBa.Logger.LogError(string.Format("{0}: Failed to read package IDs for selectable item", Id), exception);
          return Enumerable.Empty<string>();
        }
      }
    }

    [XmlIgnore]
    internal RequestState RequestState
    {
      get
      {
        try
        {
          // Parsing ignores case, so "local" and "Local" give the same value. A null attribute
          // makes Enum.Parse throw, and that is logged and mapped to None below.
          return (RequestState)Enum.Parse(typeof(RequestState), RawRequestState, true);
        }
        catch (Exception exception)
        {
          ChromeleonBa.Logger.LogError(string.Format("{0}: Failed to read manifest request state for selectable item", Id), exception);
          return RequestState.None;
        }
      }
    }

    private static readonly char[] s_PackageSeparator = new char[] { ';' };
  }
}
