/*
 * Adds to ManifestCondition a UserCanResolve flag, read from its raw attribute through IsYes on
 * every access.
 */
using System.Xml.Serialization;

using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  public sealed class ManifestWarning : ManifestCondition {
    [XmlAttribute("UserCanResolve")]
    public string RawUserCanResolve { get; set; }

    [XmlIgnore]
    internal bool UserCanResolve
    {
      get { return RawUserCanResolve.IsYes(); }
    }
  }
}
