/*
 * Presents one raw-data metadata item through the SDK interface, reading each property from the
 * wrapped item on every access.
 */
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

namespace Brimerel.Chromeleon.Sdk.RawData
{
  /// <summary>
  /// Adapter class for interface Dionex.Chromeleon.RawData.IMetadataItem
  /// </summary>
  internal class MetadataItem : AdapterItem<Dionex.Chromeleon.RawData.IMetadataItem>, IMetadataItem
  {
    public MetadataItem(Dionex.Chromeleon.RawData.IMetadataItem adaptee)
      : base(adaptee)
    {
    }

    #region Implementation of IMetadataItem

    public string ShortName => Adaptee.ShortName;

    public string Name => Adaptee.Name;

    public string StringValue => Adaptee.StringValue;

    public double? NumericValue => Adaptee.NumericValue;

    public int Digits => Adaptee.Digits;

    public string Unit => Adaptee.Unit;

    #endregion

    #region Public methods
    /// <summary>
    /// Hash and equality both defer to the wrapped item, so two wrappers around equal items match
    /// in sets and dictionary keys.
    /// </summary>
    public override int GetHashCode()
    {
      return Adaptee.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      var item = obj as MetadataItem;
      if (item != null)
      {
        return Adaptee.Equals(item.Adaptee);
      }

      // Any object that is not a MetadataItem is compared by the base class.
      return base.Equals(obj);
    }
    #endregion
  }
}
