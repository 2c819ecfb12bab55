namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Defines the reasons why a <see cref="IDataItem"/> object was disposed.
  /// </summary>
  public enum DisposeReason
  {
    /// <summary>
    /// Item was disposed as a result of Reload() method.
    /// </summary>
    Reload = 0,

    /// <summary>
    /// Item was disposed as a result of Rollback() method.
    /// </summary>
    Rollback = 1,

    /// <summary>
    /// Item was disposed as a result of Revert() method.
    /// </summary>
    Revert = 2,

    /// <summary>
    /// Item was disposed on server/client shutdown.
    /// </summary>
    Shutdown = 3
  }
}
