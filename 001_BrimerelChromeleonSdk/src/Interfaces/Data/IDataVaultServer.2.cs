using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an instance of a <see cref="IDataVaultServer"/> to manage <see cref="IDataVault"/>'s. NOTE: The <see cref="IDataItem.Url"/> of a 
    ///     <see cref="IDataVaultServer"/> is always the "hostname", where the hostname identifies the ChromatographyStudio application.
    /// </summary>
    public interface IDataVaultServer : IDataItem
    {
        /// <summary>
        /// Gets a list of all data vaults on this server.
        /// </summary>
        Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<IDataVault> DataVaults { get; }

        /// <summary>
        /// Gets the alternative data vault server names.
        /// </summary>
        IEnumerable<string> AlternativeNames { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IDataVaultServer"/> is attached to a data vault server tha is running on the localhost.
        /// </summary>
        bool IsLocalHost { get; }

        /// <summary>
        /// Gets the name of the organizational unit associated with this data vault server.
        /// </summary>
        string OrgUnit { get; }
    }
}
