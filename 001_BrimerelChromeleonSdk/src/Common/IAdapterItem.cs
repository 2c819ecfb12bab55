namespace Brimerel.Chromeleon.Sdk.Common
{
  /// <summary>
  /// Interface which any adapter should implement, for it to be used
  /// with objectmappers.
  /// </summary>
  internal interface IAdapterItem<T>
  {
    /// <summary>
    /// The underlying item which is being adapted.
    /// </summary>
    T Adaptee { get; }
  }
}
