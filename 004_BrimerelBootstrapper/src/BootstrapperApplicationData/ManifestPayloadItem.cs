/*
 * Describes one payload from the manifest. Missing container, package and URL values become empty
 * strings, and the relative Name path is split into directory, file name, top-level folder and the
 * rest.
 */
using System.IO;
using System.Xml.Serialization;

using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  public sealed class ManifestPayloadItem {
    [XmlAttribute("Container")]
    public string RawContainerId { get; set; }

    [XmlAttribute("DownloadUrl")]
    public string RawDownloadUrl { get; set; }

    [XmlAttribute("LayoutOnly")]
    public string RawLayoutOnly { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute("Package")]
    public string RawPackageId { get; set; }

    [XmlAttribute("Payload")]
    public string PayloadId { get; set; }

    [XmlAttribute]
    public ulong Size { get; set; }

    [XmlIgnore]
    internal string ContainerId
    {
      get { return !string.IsNullOrEmpty(RawContainerId) ? RawContainerId : string.Empty; }
    }

    [XmlIgnore]
    internal string DirectoryName
    {
      get
      {
        string directory = Path.GetDirectoryName(Name);
        // Path.GetDirectoryName returns null for a null name and "" for a bare file name; both
        // become "".
        return !string.IsNullOrEmpty(directory) ? directory : string.Empty;
      }
    }

    [XmlIgnore]
    internal string DownloadUrl
    {
      get { return !string.IsNullOrWhiteSpace(RawDownloadUrl) ? RawDownloadUrl : string.Empty; }
    }

    [XmlIgnore]
    internal string FileName
    {
      get { return Path.GetFileName(Name); }
    }

    [XmlIgnore]
    internal bool LayoutOnly
    {
      get { return RawLayoutOnly.IsYes(); }
    }

    [XmlIgnore]
    internal string NameWithoutRoot
    {
      // Example: for Name "a\b\c.dll", RootDirectoryName is "a", and skipping Length + 1
      // characters drops "a\" to give "b\c.dll". A name without a directory is returned unchanged.
      get { return !string.IsNullOrWhiteSpace(RootDirectoryName) ? Name.Substring(RootDirectoryName.Length + 1) : Name; }
    }

    [XmlIgnore]
    internal string PackageId
    {
      get { return !string.IsNullOrEmpty(RawPackageId) ? RawPackageId : string.Empty; }
    }

    [XmlIgnore]
    internal string RootDirectoryName
    {
      get
      {
        string rootDirectoryName = DirectoryName;

        // Climbs one level per pass until the parent is empty. For "a\b", GetDirectoryName gives
        // "a", and "a" has no parent, so "a" is returned.
        while (!string.IsNullOrEmpty(rootDirectoryName) && !string.IsNullOrEmpty(Path.GetDirectoryName(rootDirectoryName)))
          rootDirectoryName = Path.GetDirectoryName(rootDirectoryName);

        return !string.IsNullOrEmpty(rootDirectoryName) ? rootDirectoryName : string.Empty;
      }
    }
  }
}
