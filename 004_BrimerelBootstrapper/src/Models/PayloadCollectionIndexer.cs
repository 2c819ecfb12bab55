/*
 * Lookup key for PayloadCollection: a container or package id and an optional payload id.
 */
namespace Brimerel.Bootstrapper.Models
{
  internal sealed class PayloadCollectionIndexer
  {
    internal string ContainerOrPackageId { get; set; }
    internal string PayloadId { get; set; }
  }
}
