using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents any AnIML compliant document and some non-AnIML documents created in Chromeleon like sequences and reports.
    /// </summary>
    public interface IDataItem : IDisposable
    {
        /// <summary>
        /// Gets the redirect information for the data item. Null if the data item is not redirected.
        /// </summary>
        IRedirectInfo RedirectInfo { get; }

        /// <summary>
        /// Gets the item audit trail associated with this item. A call to <see cref="Reload"/> is required for changes in the underlying 
        ///     data to be updated.
        /// </summary>
        IReadOnlyList<IItemAuditTrailEntry> ItemAuditTrail { get; }

        /// <summary>
        /// Gets the log entry for the transaction in which the item was created. A call to <see cref="Reload"/> is required for changes in the underlying 
        ///     data to be updated.
        /// </summary>
        ITransactionLogEntry Creation { get; }

        /// <summary>
        /// Gets the log entry for the last transaction of the data item. A call to <see cref="Reload"/> is required for changes in the underlying 
        ///     data to be updated.
        /// </summary>
        ITransactionLogEntry LastUpdate { get; }

        /// <summary>
        /// Gets the folder-like parent in which this data item is stored. A call to <see cref="Reload"/> is required for changes in 
        ///     the underlying data to be updated.
        /// </summary>
        IParentItem Parent { get; }

        /// <summary>
        /// Gets or sets the name of the data item. A call to <see cref="Reload"/> will revert any set but unsaved name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets a Data Service Uri that globally identifies the data item. A change of the data item's name/path must account for the possibility of 
        ///     a new version being received due to synchronization.
        /// </summary>
        Uri Url { get; }

        /// <summary>
        /// Gets a unique and immutable identifier of type <see cref="Guid"/> to identify this item. On <see cref="CopyTo(IParentItem, CopyOptions)"/> the 
        ///     id is reused. In the absence of a synchronization every id exists only once.
        /// </summary>
        /// <remarks>
        /// Note: This property is subject to change.
        /// </remarks>
        Guid Id { get; }

        /// <summary>
        /// Gets the <see cref="IDataVault"/> which holds the data item. A call to <see cref="Reload"/> is required for 
        ///     changes in the underlying data to be updated.
        /// </summary>
        IDataVault DataVault { get; }

        /// <summary>
        /// Gets a value indicating whether the item is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets a value indicating whether the item is deleted.
        /// </summary>
        bool IsDeleted { get; }

        /// <summary>
        /// The DataDisposing event is raised whenever a <see cref="IDataItem"/> is disposed. 
        /// </summary>
        event EventHandler<DisposeEventArgs> DataDisposing;

        /// <summary>
        /// The DataDisposed event is raised after a <see cref="IDataItem"/> has been disposed. A change of the data item's name must account for the 
        /// possibility of a new version being received due to synchronization.
        /// </summary>
        event EventHandler<DisposeEventArgs> DataDisposed;

        /// <summary>
        /// Gets a value indicating whether the <see cref="IDataItem"/> is within a data item transaction.
        /// </summary>
        bool IsInTransaction { get; }

        /// <summary>
        /// Reloads the data item from the DataVault. 
        /// </summary>
        /// <exception cref="IOException"> if the reload from the data vault failed. </exception>
        void Reload();

        /// <summary>
        /// Deletes an item from the DataVault. Delete() sets IsDeleted to false and this item is no longer in Parent. If you add a data item with Add() the 
        ///     IsDeleted flag is set to false.
        /// </summary>
        void Delete();

        /// <summary>
        /// Copies the data item to another folder-like parent item.
        /// </summary>
        /// <param name="parent">The future parent.</param>
        /// <param name="options">Set of options to control the copy operation.</param>
        /// <returns>The new data item.</returns>
        /// <exception cref="NotSupportedException"> if the data item does not support this operation.  </exception>
        /// <exception cref="ArgumentNullException"> if the new parent is null.  </exception>
        /// <exception cref="UserManagementException"> if the combination of user, item and new parent is not permitted.</exception>
        /// <exception cref="DataException"> if the new data item could not be saved to the data vault.</exception>
        IDataItem CopyTo(IParentItem parent, CopyOptions options);

        /// <summary>
        /// Copies the data item to another folder-like parent item.
        /// </summary>
        /// <param name="parent">The future parent.</param>
        /// <param name="name">The unique name for the copied item within its parent.</param>
        /// <param name="options">Set of options to control the copy operation.</param>
        /// <returns>The new data item.</returns>
        /// <exception cref="NotSupportedException"> if the data item does not support this operation.  </exception>
        /// <exception cref="ArgumentNullException"> if the new parent is null or an empty string.  </exception>
        /// <exception cref="UserManagementException"> if the combination of user, item and new parent is not permitted.</exception>
        /// <exception cref="DataException"> if the new data item could not be saved to the data vault.</exception>
        IDataItem CopyTo(IParentItem parent, string name, CopyOptions options);

        /// <summary>
        /// Move position within the data vault.
        /// </summary>
        /// <param name="parent">The new parent to move to.</param>
        void MoveTo(IParentItem parent);

        /// <summary>
        /// Check whether the current security context has the specified privilege for this item.
        /// </summary>
        /// <param name="privilegeId">The privilege ID to check.</param>
        bool HasPrivilege(string privilegeId);

        /// <summary>
        /// Check whether the current security context has the specified privilege for
        /// this item and throws a <see cref="MissingPrivilegeException"/> if the check fails.
        /// </summary>
        /// <param name="privilegeId">The privilege ID to check.</param>
        void CheckPrivilege(string privilegeId);

        /// <summary>
        /// Check whether the current security context has access for this item.
        /// </summary>
        bool HasAccess();

        /// <summary>
        /// Check whether the current security context has access for
        /// this item and throws a <see cref="MissingPrivilegeException"/> if the check fails.
        /// </summary>
        void CheckAccess();
    }
}
