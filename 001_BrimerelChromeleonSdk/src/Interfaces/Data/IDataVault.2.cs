using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;


namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an instance of a <see cref="IDataVault" />. A <see cref="IDataVault" /> may reside on a file system or on a SQL 
    ///     database depending on the associated server.
    /// </summary>
    public interface IDataVault : IFolderBase
    {
        /// <summary>
        /// Gets a value indicating whether the data vault is connected to the database. This is always true locally. 
        ///     NOTE: Throws CommunicationException if not connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether this data vault is a controller vault. Controller vaults are designed to be used for instrument method execution at times when no PCI device driver is installed. Controller vaults must be the only vault on its server.
        /// </summary>
        /// <value>
        /// <c>true</c> if this data vault is a controller; otherwise, <c>false</c>.
        /// </value>
        bool IsControllerVault { get; }

        /// <summary>
        /// Gets the database product name. NOTE: Throws CommunicationException if not connected.
        /// </summary>
        string DatabaseProductName { get; }

        /// <summary>
        /// Gets the database product version. NOTE: Throws CommunicationException if not connected.
        /// </summary>
        string DatabaseProductVersion { get; }

        /// <summary>
        /// Gets a value indicating whether item audit trail is enabled for this data vault.
        /// </summary>
        bool IsItemAuditTrailEnabled { get; }

        /// <summary>
        /// Gets the schema version of the data vault. NOTE: Throws CommunicationException if not connected.
        /// </summary>
        System.Version PresentSchemaVersion { get; }


        /// <summary>
        /// Gets the work flows for the supplied instruments.
        /// </summary>
        /// <param name="instruments">The instruments.</param>
        /// <returns><see cref="IWorkflow"/></returns>
        IEnumerable<IWorkflow> GetWorkflows(IEnumerable<IInstrument> instruments);

        /// <summary>
        /// Gets all available work flows.
        /// </summary>
        /// <value><see cref="IWorkflow"/></value>
        IEnumerable<IWorkflow> Workflows { get; }

        /// <summary>
        /// Gets the global custom fields.
        /// </summary>
        /// <value>The global custom fields.</value>
        IFieldDefinitionCollection GlobalCustomFields { get; }

        /// <summary>
        /// Stores a workflow to the data vault.
        /// </summary>
        /// <param name="workflow"><see cref="IWorkflow"/></param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IWorkflow workflow, AddOperation operation);

        /// <summary>
        /// Gets the <see cref="IDataVaultServer"/> the data vault is attached to.
        /// </summary>
        /// <value>The server.</value>
        /// <remarks>Performance: This method is cached and fast</remarks>
        IDataVaultServer Server { get; }
    }
}
