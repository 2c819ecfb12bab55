namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  ///   Specifies the type of the vault.
  /// </summary>
  public enum DataVaultType
  {
    /// <summary>
    ///   An ordinary Chromeleon database.
    /// </summary>
    Chromeleon7Database,

    /// <summary>
    ///   A vault, containing legacy Chromeleon 6 data.
    /// </summary>
    Chromeleon6Legacy,
  }
}
