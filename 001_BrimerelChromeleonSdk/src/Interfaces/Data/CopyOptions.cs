namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;

  /// <summary>
  /// The options to control the behavior when copying a <see cref="IDataItem"/>
  /// </summary>
  [Flags]
  public enum CopyOptions
  {
    /// <summary>
    /// Only the current version will be copied.
    /// </summary>
    CurrentVersion = 0,
    /// <summary>
    /// All versions of the item are going to be copied. 
    /// </summary>
    AllVersions = 1,
  }
}
