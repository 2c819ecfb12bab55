using System.Xml.Serialization;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  // This class needs to be public for serializing it from its XML representation.
  public sealed class ManifestPrerequisiteInformation {
    // These properties need to be public for serializing them from their
    // XML representation.
    [XmlAttribute]
    public string PackageId { get; set; }
    /// <summary>
    /// Both attributes are kept as plain strings; no parsing or defaulting is applied.
    /// </summary>
    [XmlAttribute]
    public string LicenseUrl { get; set; }
    }
}
