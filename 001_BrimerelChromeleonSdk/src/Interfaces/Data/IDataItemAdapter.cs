using Dionex.Chromeleon.Data;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// The internal SDK interface that all adapters for IDataItem objects should implement.
  /// </summary>
  internal interface IDataItemAdapter
  {
    /// <summary>
    /// Gets the original UIA interface for this item.
    /// </summary>
    Dionex.Chromeleon.Data.IDataItem Adaptee { get; }
  }
}
