using System.Xml.Serialization;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  // This class needs to be public for serializing it from its XML representation.
  public sealed class ManifestPrerequisiteSupportPackage {
    // These properties need to be public for serializing them from their
    // XML representation.
    [XmlAttribute]
    public string PackageId { get; set; }
    }
}
