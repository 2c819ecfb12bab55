namespace Brimerel.Chromeleon.Sdk.Interfaces.Common
{
  /// <summary>
  /// Provides access to adapters to get discovery specific information.
  /// </summary>
  internal interface IDiscoveryAccess
  {
    /// <summary>
    /// Describes the source of the item in URI format.
    /// </summary>
    string Source { get; }
  }
}
