namespace Brimerel.Chromeleon.Sdk.Common
{
  /// <summary>
  /// Base of the SDK adapters: holds the host object that an adapter wraps.
  /// </summary>
  internal abstract class AdapterItem<T> : IAdapterItem<T>
  {
    #region Constructors

    /// <summary>
    /// For adapters that create their adaptee themselves and set it afterwards.
    /// </summary>
    protected AdapterItem()
    {
    }

    protected AdapterItem(T adaptee)
    {
      Adaptee = adaptee;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The wrapped host object.
    /// </summary>
    public virtual T Adaptee { get; protected set; }

    #endregion
  }
}
