/*
 * Holds the read-only list of payloads read from BootstrapperApplicationData.xml at construction,
 * and finds a payload by container or package id plus an optional payload id.
 */
namespace Brimerel.Bootstrapper.Models
{
  using System.Collections.ObjectModel;
  using System.Linq;
  using Brimerel.Bootstrapper.BootstrapperApplicationData;

  internal sealed class PayloadCollection : ReadOnlyCollection<ManifestPayloadItem>
  {
    internal PayloadCollection()
      : base(ManifestLoader.LoadPayloads("BootstrapperApplicationData.xml").Payloads)
    {
    }

    internal ManifestPayloadItem this[PayloadCollectionIndexer indexer]
    {
      get
      {
        // A match needs ContainerOrPackageId to equal the item's ContainerId or its PackageId. An
        // empty PayloadId takes the first such item whatever its payload; otherwise the payload id
        // must match too.
        var item = this.FirstOrDefault(
                      i => (i.ContainerId.Equals(indexer.ContainerOrPackageId) || i.PackageId.Equals(indexer.ContainerOrPackageId)) &&
                            (string.IsNullOrEmpty(indexer.PayloadId) || i.PayloadId.Equals(indexer.PayloadId)));

        // When nothing matches, the lookup is logged at Error level and null is returned, so
        // callers must check the result.
        if (item == null)
        {
          ChromeleonBa.Logger.Log(
            Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error,
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "Attempt to access unknown payload, ContainerOrPackageId: {0}, PayloadId: {1}", indexer.ContainerOrPackageId, indexer.PayloadId));
        }

        return item;
      }
    }
  }
}
