namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  ///   Defines the methods and properties that all servers have.
  /// </summary>
  public interface IDataVaultServer : IDataItem, IDisposable
  {
    /// <summary>
    /// Gets the list of data vaults.
    /// </summary>
    Common.Collections.IReadOnlyList<IDataVault> DataVaults { get; }

    /// <summary>
    ///   Gets the alternative names.
    /// </summary>
    IEnumerable<string> AlternativeNames { get; }

    /// <summary>
    /// Gets a value indicating if the communication is from the host where the server is running.
    /// Keep in mind, that although the SDK is running on the same machine, it is not identified as local host, if a NAT firewall is between.
    /// </summary>
    bool IsLocalHost { get; }

    /// <summary>
    ///   Gets the organizational unit that the server is currently running in.
    /// </summary>
    string OrgUnit { get; }
  }
}
