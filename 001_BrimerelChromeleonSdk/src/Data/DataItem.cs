using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

using log4net;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Base class for all Chromeleon data wrapper classes (i.e. classes which wrap <see cref="Dionex.Chromeleon.Data.IDataItem"/> derived classes)
	/// </summary>
	/// <typeparam name="T">The adpatee type</typeparam>
	/// <remarks>
	/// Don't use DataItem directly -- use the derived <see cref="System.Type"/>-specific wrapper classes instead
	/// </remarks>
	internal abstract class DataItem<T> : NotificationAdapterItem<T>, IDataItem, IDataItemAdapter, ISupportCheckPrivileges, ISupportPropertyNotification where T : class, Dionex.Chromeleon.Data.IDataItem
	{
		#region Private fields

		private			bool m_Disposed;
		private			IRedirectInfo m_RedirectInfoAdapter;
		private			ITransactionLogEntry m_CreationLogAdapter;
		private			ITransactionLogEntry m_LastUpdateLogAdapter;
		private			ItemAuditTrailList m_AuditTrailEntriesAdapter;
		private			bool m_ComplianceChecked;
		#endregion Private Fields

		#region Logger

		private static	readonly ILog s_Logger = LogManager.GetLogger(typeof(DataItem<T>));

		#endregion Logger

		#region Statics

		/// <summary>
		/// SynchRoot for static initializers.
		/// </summary>
		private static readonly object s_SynchRoot = new object();

		/// <summary>
		/// The name of the Parent property.
		/// </summary>
		private static readonly string s_ParentPropertyName;

		/// <summary>
		/// The set of property names that are skipped in OnPropertyChanging when checking if the user is privileged to modify a property
		/// </summary>
		private static HashSet<string> s_SkipModifyPrivilegeChecks;

		#endregion Statics

		#region Constructor(s)

		/// <summary>
		/// Don't use DataItem directly -- use the derived <see cref="System.Type"/>-specific wrapper classes instead
		/// </summary>
		protected DataItem()
		{
		}

		/// <summary>
		/// static initializer
		/// </summary>
		static DataItem()
		{
			// Resolves the Parent property name once from the interface getter, so
			// ParentPropertyName stays in line with IDataItem.
			var p = Expression.Parameter(typeof(IDataItem), "di");

			s_ParentPropertyName   = Expression.Lambda<Func<IDataItem, object>>(
				Expression.Property(p, typeof(IDataItem).GetMethod("get_Parent")), p).GetPropertyName();
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>
		/// Property that is true if, and only if TopLockingItem is Adaptee
		/// </summary>
		internal bool IsSelfLocked
		{
			// Compares references, so this is true only when the adaptee itself holds the top
			// lock, not when an ancestor does. MoveTo uses it to let a self-locked item be moved
			// while a locked-by-ancestor item is refused.
			get { return Adaptee.TopLockingItem == Adaptee; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the item is about to be deleted
		/// </summary>
		protected bool DeleteInProgress { get; set; }

		/// <summary>
		/// Gets or sets the item factory back-reference which created this instance
		/// </summary>
		/// <remarks>
		/// The back reference can be used to check is the underlying data item is within 
		/// the scope of the attached <see cref="ItemFactory"/>.
		/// </remarks>
		internal ItemFactory Factory { get; set; }

		/// <summary>
		///  Gets the name of the Parent property
		/// </summary>
		protected static string ParentPropertyName { get { return s_ParentPropertyName; } }

		/// <summary>
		/// The set of names of the <see cref="IDataItem"/> properties that are skipped in <see cref="DataItem{T}.OnPropertyChanging"/> when checking if the user is privileged to modify properties
		/// </summary>
		private static HashSet<string> SkipModifyPrivilegeChecks
		{
			get
			{
				lock (s_SynchRoot)
				{
					// Built lazily under the static lock, so concurrent first callers all see the
					// same set.
					if (s_SkipModifyPrivilegeChecks == null)
					{
						// The IDataItem Parent and IsDeleted properties should not trigger modification privilege checks
						// since provenance is checked when moving/deleting an item, and this event is not associated with checked out operations either
						var parentPropertyName = ((Expression<Func<IDataItem, object>>)(di => di.Parent)).GetPropertyName();
						var deletedPropertyName = ((Expression<Func<IDataItem, object>>)(di => di.IsDeleted)).GetPropertyName();

						s_SkipModifyPrivilegeChecks = new HashSet<string>
						{
							parentPropertyName,
							deletedPropertyName
						};
					}
					return s_SkipModifyPrivilegeChecks;
				}
			}
		}

		#endregion Properties

		#region COM Interface Properties

		/// <summary>
		/// Gets information regarding a redirected data item
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// Thrown if the user is not in any access group
		/// </exception>
		/// <remarks>
		/// This property is required since the <see cref="IDataItem"/> wrapper of a redirected item is empty. Access to an empty wrapper would
		/// result in an exception since any wrapper access checks user access.
		/// </remarks>
		public IRedirectInfo RedirectInfo
		{
			get
			{
				// A null result is cached only as null, so when the adaptee has no redirect info
				// the lookup is tried again on every access.
				if (m_RedirectInfoAdapter == null)
				{
					DataItemExtensions.PerformAction(() =>
						{
							if (Adaptee.RedirectInfo != null)
							{
								m_RedirectInfoAdapter = new RedirectInfo(Adaptee.RedirectInfo);
							}
						});
				}
				return m_RedirectInfoAdapter;
			}
		}

		/// <summary>
		/// Gets the ItemAuditTrail
		/// </summary>
		public Interfaces.Common.Collections.IReadOnlyList<IItemAuditTrailEntry> ItemAuditTrail
		{
			// Built once, then reused until ResetAdapters clears it after the data is disposed.
			get { return m_AuditTrailEntriesAdapter ?? (m_AuditTrailEntriesAdapter = new ItemAuditTrailList(Adaptee.ItemAuditTrail)); }
		}

		/// <summary>
		/// The <see cref="IDataVault"/> instance corresponding to <see cref="Dionex.Chromeleon.Data.IDataItem.DataSource"/>
		/// </summary>
		/// <remarks>
		/// This property fetches the underlying <see cref="Dionex.Chromeleon.Data.DataSource"/> wrapper instance corresponding to the DataSource property,
		/// and returns its' COM wrapper instance. The null checks na existence of the backing instance is required to avoid dereference access
		/// exceptions on the backing data item.
		/// </remarks>
		public IDataVault DataVault
		{
			// The null check avoids dereferencing a missing data source; the result is also null
			// when the wrapper is not an IDataVault.
			get { return Adaptee.DataSource != null ? Adaptee.DataSource.GetSdkWrapper() as IDataVault : null; }
		}

		#endregion COM Interface Properties

		#region COM Interface Methods

		/// <summary>
		/// Moves the item to the specified parent item
		/// </summary>
		/// <param name="parent">The parent item</param>
		public virtual void MoveTo(IParentItem parent)
		{
			if (parent == null) throw new ArgumentNullException("parent");

			// A read-only item may still be moved when the lock is its own; an item locked through
			// an ancestor is rejected here.
			if (IsReadOnly && !IsSelfLocked)
			{
				throw new DataException(Resources.ModifyReadOnlyDataItem);
			}

			if (parent.IsReadOnly)
			{
				throw new DataException(Resources.ModifyReadOnlyDataItem);
			}

			//Get the privilegeIds associated with the operation: orginal parent item's containing vault privileges and new items creation privileges,
			//or, if there is not original parent item, only the Create privilege. 
			//Testing the new parent's Id if the source collection is not readable would fail prematurely with ArgNull 
			IEnumerable<string> privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Move);
			// Source-side privileges are only checked when there is a current parent; an item
			// without one is treated as a creation at the target, so only the Create privileges
			// are checked against the new parent.
			if (Parent != null)
			{
				foreach (var privilegeId in privilegeIds)
				{
					CheckPrivilege(privilegeId);
				}
			}
			else
			{
				privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Create);
			}

			// Whichever list was chosen above is checked against the target parent, so a move or
			// copy needs the privileges on both sides when a parent exists.
			foreach (var privilegeId in privilegeIds)
			{
				parent.CheckPrivilege(privilegeId);
			}

			DataItemExtensions.PerformAction(() => parent.Children.Add(this, AddOperation.Move));
		}

		/// <summary>
		/// Reloads the item
		/// </summary>
		public virtual void Reload()
		{
			DataItemExtensions.PerformAction(() =>
			{
				if (Adaptee != null)
				{
					// Reload drops the cache entry under the key read after the reload, so the
					// version transaction number used is the reloaded one.
					Adaptee.Reload();
					Factory.ItemCache.RemoveCachedItem(new ItemKey(Adaptee.Id, Adaptee.VersionTransactionNumber));
				}
			});
		}

		/// <summary>
		/// Gets the transaction log entry of the item's creation
		/// </summary>
		public ITransactionLogEntry Creation
		{
			get
			{
				if (m_CreationLogAdapter == null)
				{
					DataItemExtensions.PerformAction(() =>
						{
							if (Adaptee.CreationLogEntry != null)
							{
								m_CreationLogAdapter = new TransactionLogEntry(Adaptee.CreationLogEntry);
							}
						});
				}
				return m_CreationLogAdapter;
			}
		}

		/// <summary>
		/// Gets the most recent transaction log entry
		/// </summary>
		public ITransactionLogEntry LastUpdate
		{
			get
			{
				if (m_LastUpdateLogAdapter == null)
				{
					DataItemExtensions.PerformAction(() =>
						{
							if (Adaptee.LastUpdateLogEntry != null)
							{
								m_LastUpdateLogAdapter = new TransactionLogEntry(Adaptee.LastUpdateLogEntry);
							}
						});
				}
				return m_LastUpdateLogAdapter;
			}
		}

		/// <summary>
		/// Performs validations before deleting the item
		/// </summary>
		protected virtual void CheckLockedForDelete()
		{
			if(IsReadOnly)
			{
				throw new DataException(Resources.ModifyReadOnlyDataItem);
			}
		}

		/// <summary>
		/// Deletes the item
		/// </summary>
		public virtual void Delete()
		{
			// DeleteInProgress is set only after the lock check passes and is always cleared in
			// finally, even when a privilege check or the delete throws.
			try
			{
				//Run this before any further access to the underlying items
				CheckLockedForDelete();
				DeleteInProgress = true;

				//Check administrative delete privilege
				IEnumerable<string> privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Delete);
				foreach (var privilegeId in privilegeIds)
				{
					CheckPrivilege(privilegeId);
				}

				var parentPropertyName = ((Expression<Func<object>>)(() => Parent)).GetPropertyName();
				var isDeletedPropertyName = ((Expression<Func<object>>)(() => IsDeleted)).GetPropertyName();
				// Changing notifications go out before the delete and changed notifications after
				// it. The Parent change cascades to every descendant, because the whole subtree
				// loses its place. IsDeleted and Parent are in the skip set, so these
				// notifications do not trigger the Modify privilege check.
				NotifyPropertyChanging(isDeletedPropertyName);
				NotifyPropertyChanging(parentPropertyName);
				FireDescendantsPropertyChanging(parentPropertyName);
				// The adaptee delete runs inside PerformAction, like every other call into the
				// underlying item.
				DataItemExtensions.PerformAction(() => Adaptee.Delete());
				FireDescendantsPropertyChanged(parentPropertyName);
				NotifyPropertyChanged(isDeletedPropertyName);
				NotifyPropertyChanged(parentPropertyName);
			}
			finally
			{
				DeleteInProgress = false;
			}
		}

		/// <summary>
		/// Gets whether or not the item is deleted
		/// </summary>
		public bool IsDeleted
		{
			get { return Adaptee.Deleted; }
		}

		/// <summary>
		/// Copies the item to the specified parent item
		/// </summary>
		/// <param name="parent">The parent item</param>
		/// <param name="copyOptions">The copy options</param>
		/// <returns>The newly created copy</returns>
		public virtual IDataItem CopyTo(IParentItem parent, CopyOptions copyOptions)
		{
			return CopyTo(parent, Name, copyOptions);
		}

		/// <summary>
		/// Copies the item to the specified parent item
		/// </summary>
		/// <param name="parent">The parent item</param>
		/// <param name="name">The name</param>
		/// <param name="copyOptions">The copy options</param>
		/// <returns>The newly created copy</returns>
		public virtual IDataItem CopyTo(IParentItem parent, string name, CopyOptions copyOptions)
		{
			if (parent == null) throw new ArgumentNullException("parent");

			if (parent.IsReadOnly)
			{
				throw new DataException(Resources.ModifyReadOnlyDataItem);
			}

			// A temporary item has no committed versions, so a copy of all versions is refused
			// before any privilege is checked.
			if (IsTemporary() && copyOptions == CopyOptions.AllVersions)
			{
				throw new DataException(Resources.CopyAllVersionsTemporaryItem);
			}

			//Get the privilegeIds associated with the operation: orginal parent item's containing vault privileges and new items creation privileges,
			//or, if there is not original parent item, only the Create privilege. 
			//Testing the new parent's Id if the source collection is not readable would fail prematurely with ArgNull 
			IEnumerable<string> privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Copy);
			if (Parent != null)
			{
				foreach (var privilegeId in privilegeIds)
				{
					CheckPrivilege(privilegeId);
				}
			}
			else
			{
				privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Create);
			}

			foreach (var privilegeId in privilegeIds)
			{
				parent.CheckPrivilege(privilegeId);
			}

			IDataItem copiedItem = null;

			DataItemExtensions.PerformAction(() =>
			{
				parent.Children.Add(this, name, copyOptions.Transform());
				// The copy is found again by a case-insensitive name match among the target's
				// children, so this returns null when no child has that name, and may return an
				// existing child that has the same name.
				copiedItem = parent.Children.FirstOrDefault(ci => string.Equals(ci.Name, name, StringComparison.OrdinalIgnoreCase));
			});

			return copiedItem;
		}

		/// <summary>
		/// Gets the <see cref="IParentItem"/> which has this item as a child
		/// </summary>
		public virtual IParentItem Parent
		{
			get
			{
				return Adaptee.Parent != null
							? Adaptee.Parent.GetSdkWrapper() as IParentItem
							: null;
			}
		}

		#endregion COM Interface Methods

		#region COM Interface Events

		/// <summary>
		/// Occurs when the underlying data has been disposed
		/// </summary>
		public event EventHandler<DisposeEventArgs> DataDisposed;

		/// <summary>
		/// Occurs when the underlying data is about to be disposed
		/// </summary>
		public event EventHandler<DisposeEventArgs> DataDisposing;

		#endregion COM Interface Events

		#region COM Interface properties

		/// <summary>
		/// Gets whether the item has changes in a transaction that is not yet complete
		/// </summary>
		public bool IsInTransaction
		{
			get { return Adaptee.Transaction != null; }
		}

		/// <summary>
		/// Gets the name
		/// </summary>
		public string Name
		{
			get { return Adaptee.Name; }
			set
			{
				DataItemExtensions.PerformAction(() =>
				                  {
				                  	Action<string> action = newValue => Adaptee.Name = newValue;
				                  	SetPropertyValue(value, () => Name, action);
				                  });
			}
		}

		/// <summary>
		/// Gets the URL
		/// </summary>
		public Uri Url
		{
			get { return Adaptee.Url; }

		}

		/// <summary>
		/// Gets the unique identifier of the item
		/// </summary>
		public Guid Id
		{
			get { return Adaptee.Id; }
		}

		/// <summary>
		/// Gets whether or not the item is locked
		/// </summary>
		public bool IsReadOnly
		{
			get { return Adaptee.Locked; }
		}

		/// <summary>
		/// Gets whether or not the user has the specified privilege
		/// </summary>
		/// <param name="privilegeId">A privilege ID</param>
		public bool HasPrivilege(string privilegeId)
		{
			return Dionex.Chromeleon.Data.AccessCheck.HasPrivilege(Adaptee, privilegeId);
		}

		/// <summary>
		/// Checks if the current user has the specified privilege and throws an exception if not
		/// </summary>
		/// <param name="privilegeId">A privilege ID</param>
		public void CheckPrivilege(string privilegeId)
		{
			if (!HasPrivilege(privilegeId))
			{
				throw MissingPrivilegeException.CreateException(privilegeId);
			}
		}

		/// <summary>
		/// Checks if the current user has at least one privilege and throws an exception if not
		/// </summary>
		public void CheckAccess()
		{
			if (!HasAccess())
			{
				throw new NotInAnyAccessGroupException();
			}
		}

		/// <summary>
		/// Gets whether or not the current user has at least one privilege
		/// </summary>
		public bool HasAccess()
		{
			return Dionex.Chromeleon.Data.AccessCheck.HasAccess((Dionex.Chromeleon.Data.IDataItem)this.Adaptee);
		}
		/// <summary>
		/// Returns true if the item is a temporary item, i.e. is not yet committed to a DataVault
		/// </summary>
		/// <returns>True if temporary, false otherwise</returns>
		protected bool IsTemporary()
		{
			// Only the concrete adaptee exposes the data source fields, so any other adaptee type
			// is treated as an internal error.
			var adaptee = this.Adaptee as Dionex.Chromeleon.Data.DataItem;
			if (adaptee == null)
			{
				throw new SdkException(Resources.InternalError);
			}

			// note: DataSource or DataSourceInternal is also empty if item is not loaded
			//       that's why we check for OldDataSource first
			return adaptee.OldDataSource == null &&
					adaptee.DataSourceInternal == null;
		}
		#endregion COM Interface properties

		#region Protected Methods

		/// <summary>
		/// Fires the <see cref="IDataItem.PropertyChanging"/> event for all descendants of this item
		/// </summary>
		protected void FireDescendantsPropertyChanging(string propertyName)
		{
			var parent = this as IParentItem;
			if(parent != null)
			{
				foreach (var child in parent.Children)
				{
					// Only children of this same generic type get notified and recursed into;
					// other wrapper types in the tree are skipped.
					var childItem = child as DataItem<T>;
					if(childItem != null)
					{
						childItem.NotifyPropertyChanging(propertyName);
						childItem.FireDescendantsPropertyChanging(propertyName);
					}
				}
			}
		}

		/// <summary>
		/// Fires the <see cref="IDataItem.PropertyChanged"/> event for all descendants of this item
		/// </summary>
		protected void FireDescendantsPropertyChanged(string propertyName)
		{
			var parent = this as IParentItem;
			if (parent != null)
			{
				foreach (var child in parent.Children)
				{
					var childItem = child as DataItem<T>;
					if (childItem != null)
					{
						childItem.NotifyPropertyChanged(propertyName);
						childItem.FireDescendantsPropertyChanged(propertyName);
					}
				}
			}
		}

		#endregion Protected Methods

		#region Virtuals

		/// <summary>
		/// Resets this objects cached adapters
		/// </summary>
		/// <remarks>
		/// Called when the underlying data has been disposed
		/// to make sure that the cached adapters get the most recent data.
		/// </remarks>
		protected virtual void ResetAdapters()
		{
			// Clearing the compliance flag makes the next Adaptee access check the license again.
			// Cached adapters are dropped so they rebuild from fresh data. The redirect adapter is
			// not cleared here.
			m_ComplianceChecked		= false;
			m_CreationLogAdapter	= null;
			m_LastUpdateLogAdapter	= null;
			m_AuditTrailEntriesAdapter = null;
		}

		/// <summary>
		/// Initializes this instance
		/// </summary>
		/// <param name="adaptee">The wrapped adaptee instance</param>
		internal void Initialize(T adaptee)
		{
			// The adaptee must be set first because the cache key and event subscriptions below
			// read it.
			Adaptee = adaptee;
			var itemFactory = CmSdk.GetItemFactory() as ItemFactory;
			if (itemFactory == null)
			{
				throw new SdkException(Resources.InternalError);
			}
			Factory = itemFactory;

			// add item to the cache
			ItemKey itemKey = new ItemKey(this.Adaptee.Id, this.Adaptee.VersionTransactionNumber);
            // The cache is keyed by Id plus version transaction number, so different versions of
            // one item are cached separately. An existing entry for the same key is kept, not
            // replaced.
            if (!Factory.ItemCache.ContainsCachedItem(itemKey))
            {
                Factory.ItemCache.AddItemToCache(itemKey, this);
            }

			// These handlers are removed again in Dispose(true); instances that are never disposed
			// stay subscribed.
			this.Adaptee.DataDisposing += OnAdapteeDataDisposing;
			this.Adaptee.DataDisposed += OnAdapteeDataDisposed;
			this.Adaptee.Committing += OnAdapteeCommitting;
		}

		/// <summary>
		/// Fires the <see cref="IDataItem.DataDisposing"/> event
		/// </summary>
		/// <param name="args">The event arguments</param>
		protected virtual void OnDataDisposing(DisposeEventArgs args)
		{
			var handler = DataDisposing;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Fires the <see cref="IDataItem.DataDisposed"/> event
		/// </summary>
		/// <param name="args">The event arguments</param>
		protected virtual void OnDataDisposed(DisposeEventArgs args)
		{
			// Adapters are reset before subscribers run, so handlers that read Creation,
			// LastUpdate or ItemAuditTrail get fresh data.
			ResetAdapters();

			var handler = DataDisposed;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Gets the adaptee.
		/// </summary>
		/// <remarks>
		/// This deferred calls the compliance check to suppport on demand loading of read-only 
		/// <see cref="Dionex.Chromeleon.Data.VersionedDataItem"/> wrapper instances.
		/// </remarks>
		public override T Adaptee
		{
			// The compliance license is checked once, on the first access after the data has
			// loaded, and only for versioned items. ResetAdapters clears the flag, so after a
			// disposal the check runs again.
			get
			{
				var typedAdaptee = base.Adaptee as Dionex.Chromeleon.Data.DataItem;
				if (typedAdaptee != null && typedAdaptee.DataLoaded && !m_ComplianceChecked)
				{
					// The flag is set before the license check, so a failed check is not repeated
					// on later accesses until the adapters are reset.
					m_ComplianceChecked = true;
					if (typedAdaptee.IsVersioned())
					{
						s_Logger.Info("Check compliance license");
						DataItemExtensions.CheckComplianceLicense(CmSdk.CurrentLicenseInfo);
					}
				}
				return base.Adaptee;
			}
		}

		/// <summary>
		/// Overrides NotifyPropertyChanging to enforce provenance privilege checks
		/// </summary>
		/// <param name="info">The name of the special property that is changing, or null to call the base with null, correspondingly</param>
		protected override void NotifyPropertyChanging(string info)
		{
			//Ensure the user is privileged to change a property by checking for
			//the property specific privilege ID before the property change transaction is triggered
			
			var privilegeIds = Enumerable.Empty<string>();

			// The privilege list depends on the property: Name needs Rename, IsReadOnly needs
			// Unlock when the item is currently locked and Lock otherwise, and any other property
			// outside the skip set needs Modify. Every check runs before the base raises the
			// event, so a missing privilege stops the change before it starts.
			if(this.CheckPropertyName(info, () => Name))
			{
				privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Rename);
			}
			else if (this.CheckPropertyName(info, () => IsReadOnly))
			{
				var op = IsReadOnly ? PrivilegedOperation.Unlock : PrivilegedOperation.Lock;
				privilegeIds = OnGetPrivilegeIds(op);
			}
			else if (!SkipModifyPrivilegeChecks.Contains(info))
			{
				privilegeIds = OnGetPrivilegeIds(PrivilegedOperation.Modify);
			}
			
			foreach (var privilegeId in privilegeIds)
			{
				CheckPrivilege(privilegeId);
			}
			
			base.NotifyPropertyChanging(info);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>Object.ToString()</returns>
		public override string ToString()
		{
			return Adaptee.ToString();
		}

		protected virtual void OnAdapteeCommitting(object sender, Dionex.Chromeleon.Data.DataItemCommittingEventArgs e)
		{
			// Versioned items also get a license check on every commit, independent of the
			// one-time check on access.
			if (Adaptee != null && Adaptee.IsVersioned())
			{
				DataItemExtensions.CheckComplianceLicense(CmSdk.CurrentLicenseInfo);
			}
		}

		#endregion Virtuals

		#region Event Handlers

		/// <summary>
		/// Called when the underlying data is about to be disposed
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The event parameters</param>
		private void OnAdapteeDataDisposing(object sender, Dionex.Chromeleon.Data.DisposeEventArgs e)
		{
			OnDataDisposing(new DisposeEventArgs(e.Reason.GetSdkWrapper()));
		}

		/// <summary>
		/// Called when the underlying data has been disposed
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The event parameters</param>
		private void OnAdapteeDataDisposed(object sender, Dionex.Chromeleon.Data.DisposeEventArgs e)
		{

			OnDataDisposed(new DisposeEventArgs(e.Reason.GetSdkWrapper()));
		}

		#endregion Event Handlers

		#region IDisposable Members

		/// <summary>
		/// This Dispose method can be called explicitly or by the runtime.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing. The handlers are detached before the adaptee is disposed.
			if (!m_Disposed)
			{
				if (disposing)
				{
					// Dispose of the managed
					if(Adaptee != null)
					{
						Adaptee.DataDisposing -= OnAdapteeDataDisposing;
						Adaptee.DataDisposed -= OnAdapteeDataDisposed;
						Adaptee.Committing -= OnAdapteeCommitting;
					}
					var disposable = Adaptee as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				m_Disposed = true;
			}
		}

		/// <summary>
		/// Disposes this instance
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region IDataItemAdapter Members

		/// <summary>
		/// Gets the underlying Chromeleon adaptee
		/// </summary>
		Dionex.Chromeleon.Data.IDataItem IDataItemAdapter.Adaptee
		{
			get { return Adaptee; }
		}

		#endregion

		#region ISupportCheckPrivileges Members

		/// <summary>
		/// Gets the privilege IDs that this object has on the specified operation
		/// </summary>
		/// <remarks>
		/// Note that derived classes should always implement this method, because
		/// we should only allow users to do certain actions if they have the privileges.
		/// </remarks>
		/// <param name="operation">Specifies the operation</param>
		protected virtual IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Gets the privilege IDs that this object has to complete the requested operation
		/// </summary>
		/// <param name="operation">Specifies the operation</param>
		IEnumerable<string> ISupportCheckPrivileges.GetPrivilegeIds(PrivilegedOperation operation)
		{
			return OnGetPrivilegeIds(operation);
		}

		#endregion

		#region ISupportPropertyNotification Members

		/// <summary>
		/// Raises the PropertyChanging event for the specified property
		/// </summary>
		/// <param name="propertyName">The name of the property</param>
		void ISupportPropertyNotification.RaisePropertyChanging(string propertyName)
		{
			NotifyPropertyChanging(propertyName);
		}

		/// <summary>
		/// Raises the PropertyChanged event for the specified property
		/// </summary>
		/// <param name="propertyName">The name of the property</param>
		void ISupportPropertyNotification.RaisePropertyChanged(string propertyName)
		{
			NotifyPropertyChanged(propertyName);
		}

		#endregion
	}
}
