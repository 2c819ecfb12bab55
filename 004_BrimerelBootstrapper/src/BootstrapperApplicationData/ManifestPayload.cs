/*
 * Root of the bootstrapper application data XML, collecting every WixPayloadProperties element
 * into a get-only list that XmlSerializer fills by adding to the existing instance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
  [XmlRoot(
    ElementName = "BootstrapperApplicationData",
    IsNullable = false,
    Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData"
  )]
  public sealed class ManifestPayload
  {
    [XmlElement(ElementName = "WixPayloadProperties")]
    public List<ManifestPayloadItem> Payloads
    {
      get { return m_Payloads; }
    }

    private readonly List<ManifestPayloadItem> m_Payloads = new List<ManifestPayloadItem>(128);
  }
}
