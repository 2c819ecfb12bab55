namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using Collections;
  using Common.Collections;

  /// <summary>
  ///   Defines the methods and properties found on all data items.
  /// </summary>
  public interface IDataItem : IDisposable
  {
    #region Events

    /// <summary>
    /// Occurs when <see cref="IDataItem"/> is being disposed.
    /// </summary>
    event EventHandler<DisposeEventArgs> DataDisposing;

    /// <summary>
    /// Occurs after <see cref="IDataItem"/> has been disposed.
    /// </summary>
    event EventHandler<DisposeEventArgs> DataDisposed;

    #endregion

    #region Properties

    /// <summary>
    ///   Gets a value indicating if the item is part of a transaction.
    /// </summary>
    bool IsInTransaction { get; }

    /// <summary>
    /// Redirect information regarding the <see cref="IDataItem"/>
    /// </summary>
    IRedirectInfo RedirectInfo { get; }

    /// <summary>
    ///   Gets the ordered read-only list of audit trail entries.
    /// </summary>
    IReadOnlyList<IItemAuditTrailEntry> ItemAuditTrail { get; }

    /// <summary>
    ///   Gets the initial transaction log object, which contains the information about user, time, and version.
    /// </summary>
    ITransactionLogEntry Creation { get; }

    /// <summary>
    ///   Gets the latest transaction log object, which contains the information about user, time, and version.
    /// </summary>
    ITransactionLogEntry LastUpdate { get; }

    /// <summary>
    ///   Gets the parent folder of a data item. Can be null (e.g., Vaults, servers).
    /// </summary>
    IParentItem Parent { get; }

    /// <summary>
    ///   Gets or sets the case-insensitive name of the item. Cannot be null or whitespace and contain some special
    ///   characters.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    ///   Gets the URL of the item. The URL format is upper-cased.
    /// </summary>
    Uri Url { get; }

    /// <summary>
    ///   Gets the unique ID of the item.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    ///   Gets the vault of the item. Can be null (in the case of vaults and servers).
    /// </summary>
    IDataVault DataVault { get; }

    /// <summary>
    ///   Gets the whether an item is read-only.
    /// </summary>
    bool IsReadOnly { get; }

    /// <summary>
    ///   Gets the whether an item is deleted.
    /// </summary>
    bool IsDeleted { get; }

    #endregion

    #region Methods

    /// <summary>
    ///   Undoes all the changes made to the item.
    /// </summary>
    void Reload();

    /// <summary>
    ///   Deletes the item. Items which aren't in a vault (e.g., sequence templates haven't been saved yet), are disposed
    ///   instead.
    /// </summary>
    void Delete();

    /// <summary>
    ///   Copies an item to a different parent.
    /// </summary>
    /// <param name="parent">The location in the database where the copied data item will be.</param>
    /// <param name="options">The further options - e.g. to copy all versions.</param>
    /// <returns>The copied item.</returns>
    IDataItem CopyTo(IParentItem parent, CopyOptions options);

    /// <summary>
    ///   Copies an item to a different parent.
    /// </summary>
    /// <param name="parent">The location where the data item will be.</param>
    /// <param name="name">The name the copied item should have</param>
    /// <param name="options">The further options - e.g. to copy all versions.</param>
    /// <returns>The copied item.</returns>
    IDataItem CopyTo(IParentItem parent, string name, CopyOptions options);

    /// <summary>
    ///   Moves an item to the another parent.
    /// </summary>
    /// <param name="parent">Parent item for the moved item. The old parent must be the same server (data vault implementation).</param>
    void MoveTo(IParentItem parent);

    /// <summary>
    ///   Determines whether the current user has a privilege.
    /// </summary>
    /// <param name="privilegeId">The privilege ID.</param>
    /// <returns>True if the privilege exists, otherwise false.</returns>
    bool HasPrivilege(string privilegeId);

    /// <summary>
    ///   Determines whether the current user has a privilege.
    /// </summary>
    /// <param name="privilegeId">The privilege ID.</param>
    /// <exception cref="SdkException">Thrown if the current user does not have the specified privilege.</exception>
    void CheckPrivilege(string privilegeId);

    /// <summary>
    /// Determines whether the current user has access to the data vault object.
    /// </summary>
    /// <returns>True if the user has access, otherwise false.</returns>
    bool HasAccess();

    /// <summary>
    /// Determines whether the current user has access to the data vault object.
    /// </summary>
    /// <exception cref="SdkException">Thrown if the current user does not have access to the data vault object.</exception>
    void CheckAccess();

    #endregion
  }
}
