namespace Brimerel.Chromeleon.Sdk.Common
{
  /// <summary>
  /// The logic used to map adaptees to adapter (and vice-versa).
  /// </summary>
  /// <typeparam name="TAdaptee">The type of the adaptee.</typeparam>
  /// <typeparam name="TAdapter">The type of the adapter.</typeparam>
  interface IObjectMapper<TAdaptee, TAdapter>
    where TAdaptee : class
    where TAdapter : class
  {
    /// <summary>
    /// Map an adaptee to its adapter.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    /// <returns>The adapter for the adaptee.</returns>
    TAdapter GetAdapter(TAdaptee adaptee);
    /// <summary>
    /// Map an adapter to its adaptee.
    /// </summary>
    /// <param name="adapter">The adapter.</param>
    /// <returns>The adaptee for the adapter.</returns>
    TAdaptee GetAdaptee(TAdapter adapter);
  }
}
