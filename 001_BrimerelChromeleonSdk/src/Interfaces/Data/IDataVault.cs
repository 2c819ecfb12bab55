namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using System.Collections.Generic;
  using Collections;
  using Instruments;
  using Types.Collections;

  /// <summary>
  ///   Defines the methods and properties that all vaults have.
  /// </summary>
  public interface IDataVault : IFolderBase
  {
    /// <summary>
    ///   Gets a value indicating whether the data vault is connected.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Gets a value indicating whether the data vault is the controller vault.
    /// </summary>
    bool IsControllerVault { get; }

    /// <summary>
    ///   Gets the type of the underlying database system.
    /// </summary>
    /// <value>
    ///   The type of the underlying database system, e.g. 'Microsoft SQL Server' or 'Oracle' or 'Sybase SQL Anywhere'
    ///   (embedded) or 'PostgreSQL (embedded)'.
    /// </value>
    string DatabaseProductName { get; }

    /// <summary>
    ///   Gets the version of the underlying database system.
    /// </summary>
    /// <value>The database version, e.g.: 'SQL Server 2011' or 'SQL Server 2008 Express Edition'.</value>
    string DatabaseProductVersion { get; }

    /// <summary>
    ///   Gets a value indicating whether the data vault is storing item audit trail entries.
    /// </summary>
    bool IsItemAuditTrailEnabled { get; }

    /// <summary>
    ///   Gets the present schema version.
    /// </summary>
    /// <value>The database version, e.g.: 1.49.5.</value>
    Version PresentSchemaVersion { get; }

    /// <summary>
    ///   Gets the workflows.
    /// </summary>
    /// <param name="instruments">
    ///   The instruments to be considered when retrieving the corresponding workflows.
    /// </param>
    IEnumerable<IWorkflow> GetWorkflows(IEnumerable<IInstrument> instruments);

    /// <summary>
    ///   Gets the workflows.
    /// </summary>
    IEnumerable<IWorkflow> Workflows { get; }

    /// <summary>
    /// The global custom field definitions of a data vault.
    /// </summary>
    IFieldDefinitionCollection GlobalCustomFields { get; }

    /// <summary>
    ///   Adds a workflow.
    /// </summary>
    void Add(IWorkflow workflow, AddOperation operation);

    /// <summary>
    ///   Gets a Chromeleon server.
    /// </summary>
    IDataVaultServer Server { get; }
  }
}
