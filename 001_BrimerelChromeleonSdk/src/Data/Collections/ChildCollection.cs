/*
 * Presents a Chromeleon child collection as a list of SDK data items, converting between SDK
 * wrappers and the underlying adaptee items on every read and write. Most mutations follow one
 * sequence: privilege checks, a PropertyChanging for the item's Parent, ListChanging plus a
 * per-type observer notice, the change on the adaptee, hooking or unhooking of the item's property
 * events, then the matching Changed notices. Indices are flat across the whole collection, which
 * the adaptee holds as consecutive per-type lists. Observers registered per interface type receive
 * indices rebased to their own list. Wrappers handed out by reads are subscribed, so their
 * property changes come back as ItemChanged list events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using Dionex.Chromeleon.Data.Common;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
	/// <summary>
	/// The adaptee passed to the base constructor is read back through Adaptee by every operation
	/// below.
	/// </summary>
	internal class ChildCollection : AdapterItem<Dionex.Chromeleon.Data.IChildCollection>, IChildCollection
	{
		private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(ChildCollection));

		/// <summary>
		/// Holds at most one observer per item interface type; Subscribe refuses a second
		/// registration for the same interface.
		/// </summary>
		private readonly Dictionary<Type, IChildCollectionObserver> m_Observers = new Dictionary<Type, IChildCollectionObserver>();
		/// <summary>
		/// Wrappers whose PropertyChanged and PropertyChanging events currently route to this
		/// collection. Checked before subscribing so that no wrapper gets its handlers added twice.
		/// </summary>
		private readonly List<object> m_PropertyNotificationHooks = new List<object>();

		/// <summary>
		/// Returns the live field itself, not a copy, so internal callers see and can alter the
		/// hook bookkeeping directly.
		/// </summary>
		internal IList<object> PropertyNotificationHooks
		{
			get { return m_PropertyNotificationHooks; }
		}

		/// <summary>
		/// Stays null when the factory returned by CmSdk is not an ItemFactory.
		/// </summary>
		internal ItemFactory Factory { get; set; }

		public ChildCollection(Dionex.Chromeleon.Data.IChildCollection adaptee, Dionex.Chromeleon.Data.IParentItem parentItem) : base(adaptee)
		{
			// The parent's SDK wrapper is the destination for privilege checks and supplies the
			// parent adaptee for copy and move in Add. If the wrapper is not an IParentItem,
			// Parent is null.
			Parent = parentItem.GetSdkWrapper() as IParentItem;
			IItemFactory factory = (CmSdk.GetItemFactory());

			if (factory is ItemFactory)
			{
				Factory = (ItemFactory)factory;
			}
		}

		protected IParentItem Parent { get; private set; }

		/// <summary>
		/// Handles the hooked items property changed events.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Senders that are not data items are ignored. The sender's flat adaptee index is
			// rebased per observer. For example, index 6 with five items in earlier lists reaches
			// that type's observer as 1.
			IDataItem dataItemSender = sender as IDataItem;
			if (dataItemSender != null)
			{
				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(dataItemSender);
				int affectedIndex = Adaptee.IndexOf(itemAdaptee);
				NotifyObserverListChanged(itemAdaptee.GetType(),
					ObserverNotification.Modify, affectedIndex);

				OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, affectedIndex, dataItemSender));
			}
		}

		/// <summary>
		/// Handles the hooked items property changing events.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangingEventArgs"/> instance containing the event data.</param>
		protected virtual void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			// Mirrors OnPropertyChanged but raises the Changing counterparts, which arrive before
			// the item's property is altered.
			IDataItem dataItemSender = sender as IDataItem;
			if (dataItemSender != null)
			{
				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(dataItemSender);
				int affectedIndex = Adaptee.IndexOf(itemAdaptee);
				NotifyObserverListChanging(itemAdaptee.GetType(), ObserverNotification.Modify, affectedIndex);

				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemChanging, affectedIndex, dataItemSender));
			}
		}

		/// <summary>
		/// Registers the observer under the interface type that ItemTypeCollection maps the given
		/// type to, so concrete types sharing an interface share one slot. A second registration
		/// for the same interface throws InvalidOperationException.
		/// </summary>
		internal void Subscribe(Type type, IChildCollectionObserver observer)
		{
			Type interfaceType;

			interfaceType = ItemTypeCollection.KnownTypes[type].InterfaceType;

			if (m_Observers.ContainsKey(interfaceType))
			{
				throw new InvalidOperationException();
			}

			m_Observers.Add(interfaceType, observer);
		}

		/// <summary>
		/// Turns a flat-index change into a ListChanging call on the observer registered for the
		/// item's interface type. When no observer is registered, it only logs at Info level.
		/// </summary>
		private void NotifyObserverListChanging(Type itemType, ObserverNotification notificationType, int affectedIndex)
		{
			IChildCollectionObserver observer;
			Type interfaceType = ItemTypeCollection.KnownTypes[itemType].InterfaceType;

			if (m_Observers.TryGetValue(interfaceType, out observer))
			{
				int collectionIndex = -1;
				ListChangingType listChangingType;

				switch (notificationType)
				{
					case ObserverNotification.Insert:
						// Rebasing example: with lists holding 3, 2 and 4 items and the item in
						// the third list, flat index 7 becomes 7 - 5 = 2.
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangingType = ListChangingType.ItemAdding;
						break;

					case ObserverNotification.Add:
						// For Add the passed index is ignored, because the new item will land at
						// the end of its own list. A list of 4 therefore yields index 4.
						collectionIndex = CountCollection(itemType);
						listChangingType = ListChangingType.ItemAdding;
						break;

					case ObserverNotification.RemoveAt:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangingType = ListChangingType.ItemDeleting;
						break;

					case ObserverNotification.Remove:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangingType = ListChangingType.ItemDeleting;
						break;

					case ObserverNotification.Modify:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangingType = ListChangingType.ItemChanging;
						break;

					case ObserverNotification.Clear:
						// A reset has no single position, so -1 is sent.
						collectionIndex = -1;
						listChangingType = ListChangingType.Reset;
						break;

					default:
						throw new ArgumentOutOfRangeException("notificationType");
				}

				observer.RaiseListChanging(listChangingType, collectionIndex);
			}
			else
			{
				s_Logger.InfoFormat("No observer for the specified type: {0}", itemType);
			}
		}

		/// <summary>
		/// Same mapping as NotifyObserverListChanging, but for the completed change. A missing
		/// observer is logged as a warning instead of info.
		/// </summary>
		private void NotifyObserverListChanged(Type itemType, ObserverNotification notificationType, int affectedIndex)
		{
			IChildCollectionObserver observer;
			Type interfaceType = ItemTypeCollection.KnownTypes[itemType].InterfaceType;

			if (m_Observers.TryGetValue(interfaceType, out observer))
			{
				int collectionIndex = -1;
				System.ComponentModel.ListChangedType listChangedType;

				switch (notificationType)
				{
					case ObserverNotification.Insert:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangedType = System.ComponentModel.ListChangedType.ItemAdded;
						break;

					case ObserverNotification.Add:
						// Runs after the add, so the list already includes the item. 5 items now
						// gives index 4, the same slot the Changing notice announced.
						collectionIndex = CountCollection(itemType) - 1;
						listChangedType = System.ComponentModel.ListChangedType.ItemAdded;
						break;

					case ObserverNotification.RemoveAt:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangedType = System.ComponentModel.ListChangedType.ItemDeleted;
						break;

					case ObserverNotification.Remove:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangedType = System.ComponentModel.ListChangedType.ItemDeleted;
						break;

					case ObserverNotification.Modify:
						collectionIndex = affectedIndex - CountBeforeCollection(itemType);
						listChangedType = System.ComponentModel.ListChangedType.ItemChanged;
						break;

					case ObserverNotification.Clear:
						collectionIndex = -1;
						listChangedType = System.ComponentModel.ListChangedType.Reset;
						break;

					default:
						throw new ArgumentOutOfRangeException("notificationType");
				}

				observer.RaiseListChanged(listChangedType, collectionIndex);
			}
			else
			{
				s_Logger.WarnFormat("No observer for the specified type: {0}", itemType);
			}
		}

		/// <summary>
		/// Sums the sizes of the adaptee's lists that precede the static list for the given type,
		/// which is where that type's block starts in the flat index space. If no list matches, the
		/// total of all lists is returned. Requires the concrete Dionex ChildCollection; any other
		/// adaptee raises SdkException.
		/// </summary>
		internal int CountBeforeCollection(Type type)
		{
			Dionex.Chromeleon.Data.ChildCollection adaptee = Adaptee as Dionex.Chromeleon.Data.ChildCollection;
			if (adaptee == null)
				throw new SdkException(Resources.InternalError);

			Dionex.Chromeleon.Data.ItemList limitList = adaptee.GetList(type, Dionex.Chromeleon.Data.ParentChildRelationType.Static);

			int runningTotal = 0;
			foreach (Dionex.Chromeleon.Data.ItemList list in adaptee.Lists)
			{
				if (list == limitList)
				{
					return runningTotal;
				}

				runningTotal += list.Count;
			}

			return runningTotal;
		}

		/// <summary>
		/// Returns the size of the static list for the given type only, used as the append position
		/// in Add notifications. It also requires the concrete adaptee type.
		/// </summary>
		internal int CountCollection(Type type)
		{
			Dionex.Chromeleon.Data.ChildCollection adaptee = Adaptee as Dionex.Chromeleon.Data.ChildCollection;
			if (adaptee == null)
				throw new SdkException(Resources.InternalError);

			Dionex.Chromeleon.Data.ItemList limitList = adaptee.GetList(type, Dionex.Chromeleon.Data.ParentChildRelationType.Static);
			return limitList.Count;
		}

		/// <summary>
		/// Items without a parent skip this check entirely. Items with a parent must implement
		/// ISupportCheckPrivileges, or SdkException is thrown.
		/// </summary>
		private void CheckSourcePrivilege(IDataItem affectedItem, PrivilegedOperation operation)
		{
			if (affectedItem.Parent != null)
			{
				ISupportCheckPrivileges list = affectedItem as ISupportCheckPrivileges;
				if (list == null)
					throw new SdkException(Resources.InternalError);

				foreach (var id in list.GetPrivilegeIds(operation))
				{
					// Every privilege is checked against the item's current parent. A failing
					// check stops the operation before any event is raised.
					affectedItem.Parent.CheckPrivilege(id);
				}
			}
		}

		/// <summary>
		/// Checks each privilege id for the operation against this collection's Parent, the
		/// destination of the change.
		/// </summary>
		private void CheckTargetPrivilege(IDataItem affectedItem, PrivilegedOperation operation)
		{
			//Modify internal value for certain operations in which we are checking only against a target folder.
			ISupportCheckPrivileges list = affectedItem as ISupportCheckPrivileges;
			if (list == null)
				throw new SdkException(Resources.InternalError);

			// A parentless item has no source location, so Add, Copy and Move are checked as
			// Create against the destination. Delete and other operations pass through unchanged.
			if (operation == PrivilegedOperation.Add ||
				operation == PrivilegedOperation.Copy ||
				operation == PrivilegedOperation.Move)
			{
				if (affectedItem.Parent == null)
				{
					operation = PrivilegedOperation.Create;
				}
			}

			foreach (var id in list.GetPrivilegeIds(operation))
			{
				Parent.CheckPrivilege(id);
			}
		}

		/// <summary>
		/// The source check runs first, so an item that may not leave its current parent is
		/// rejected before the destination is consulted. Either check can throw.
		/// </summary>
		protected void CheckPrivilege(IDataItem affectedItem, PrivilegedOperation operation)
		{
			//Perform source check
			CheckSourcePrivilege(affectedItem, operation);

			//Subsequent action privilege check.
			CheckTargetPrivilege(affectedItem, operation);
		}

		/// <summary>
		/// Unwraps an SDK item. Anything not implementing IDataItemAdapter, including null, raises
		/// SdkException.
		/// </summary>
		protected virtual Dionex.Chromeleon.Data.IDataItem GetItemAdaptee(IDataItem adapter)
		{
			IDataItemAdapter itemAdapter = adapter as IDataItemAdapter;
			if (itemAdapter == null)
				throw new SdkException(Resources.InternalError);

			return itemAdapter.Adaptee;
		}

		/// <summary>
		/// Every wrapper handed out through this method is also subscribed. Reading an item through
		/// the indexer, enumeration, CopyTo or RemoveAt therefore starts forwarding its property
		/// changes.
		/// </summary>
		protected virtual IDataItem GetItemAdapter(Dionex.Chromeleon.Data.IDataItem adaptee)
		{
			IDataItem dataAdapter = adaptee.GetSdkWrapper();
			HookPropertyNotification(dataAdapter);
			return dataAdapter;
		}

		/// <summary>
		/// Idempotent per item: the hook list is checked first, so repeated reads do not stack
		/// handlers. Items lacking IPropertyNotifications are neither subscribed nor recorded, so
		/// the "hook required" log repeats for them on every call.
		/// </summary>
		protected void HookPropertyNotification<TValue>(TValue item)
		{
			if (!m_PropertyNotificationHooks.Contains(item))
			{
				s_Logger.Info("Notification hook required");
				if (item is IPropertyNotifications)
				{
					((IPropertyNotifications)item).PropertyChanged += OnPropertyChanged;
					((IPropertyNotifications)item).PropertyChanging += OnPropertyChanging;
					m_PropertyNotificationHooks.Add(item);
				}
			}
			else
			{
				s_Logger.Info("No notification hook required - item already hooked");
			}
		}

		/// <summary>
		/// Items that were never recorded leave the hook list unchanged, because List.Remove
		/// ignores absent items.
		/// </summary>
		protected void UnHookPropertyNotification<TValue>(TValue item)
		{
			if (item is IPropertyNotifications)
			{
				((IPropertyNotifications)item).PropertyChanged -= OnPropertyChanged;
				((IPropertyNotifications)item).PropertyChanging -= OnPropertyChanging;
				m_PropertyNotificationHooks.Remove(item);
			}
		}

		/// <summary>
		/// Occurs after the the adaptee collection changes.
		/// </summary>
		public event EventHandler<System.ComponentModel.ListChangedEventArgs> ListChanged;

		/// <summary>
		/// Occurs when the the adaptee collection is in the process of changing.
		/// </summary>
		public event EventHandler<ListChangingEventArgs> ListChanging;

		/// <summary>
		/// Raises the <see cref="ListChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.ListChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnListChanged(System.ComponentModel.ListChangedEventArgs e)
		{
			// Copying the delegate to a local keeps the null test and the invocation on the same
			// handler list, even if a subscriber detaches in between.
			var handler = ListChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ListChanging"/> event.
		/// </summary>
		/// <param name="e">The <see cref="ListChangingEventArgs"/> instance containing the event data.</param>
		protected virtual void OnListChanging(ListChangingEventArgs e)
		{
			var handler = ListChanging;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region Implementation of IDataItemCollection<IDataItem>

		/// <summary>
		/// Uses the item's current name as the name for the copy or move.
		/// </summary>
		public void Add(IDataItem item, AddOperation operation)
		{
			this.Add(item, item.Name, operation);
		}

		/// <summary>
		/// Places the item under this collection's parent. The copy options create a new child of
		/// the parent adaptee under the given name, while Move re-parents the existing adaptee and
		/// ignores the name. The privilege checked follows the operation, and the check happens
		/// before PerformAction, so a denial raises no notices.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
		public void Add(IDataItem item, string name, AddOperation operation)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			CheckPrivilege(item, operation.GetPrivilegedOperation());

			DataItemExtensions.PerformAction(delegate
			{
				IDataItemAdapter itemAdapter = item as IDataItemAdapter;
				if (itemAdapter == null)
					throw new SdkException(Resources.InternalError);
				IDataItemAdapter parentAdapter = Parent as IDataItemAdapter;
				if (parentAdapter == null)
					throw new SdkException(Resources.InternalError);

				ISupportPropertyNotification notificationItem = item as ISupportPropertyNotification;

				Dionex.Chromeleon.Data.IParentItem parent = parentAdapter.Adaptee as Dionex.Chromeleon.Data.IParentItem;
				// Captured before the change so that the Changing and Changed notices carry the
				// same position, the end of the flat list.
				int count = Count;

				//Notify external observers
				NotifyObserverListChanging(item.GetAdapteeType(), ObserverNotification.Add, count);
				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemAdding, count, item));

				//User wants to move it or accepts the waring that name will be changes if newly added to collection.
				switch (operation)
				{
					case AddOperation.CopyAllVersions:
						itemAdapter.Adaptee.CopyTo(parent, name, Dionex.Chromeleon.Data.CopyOptions.CopyDataPlusDescendants);
						break;

					case AddOperation.CopyCurrentVersion:
						itemAdapter.Adaptee.CopyTo(parent, name, Dionex.Chromeleon.Data.CopyOptions.CopyCurrentOnly);
						break;

					case AddOperation.Move:
						if (notificationItem != null)
						{
							// Only Move changes the passed item's Parent, so only Move raises
							// Parent property notices; copies leave the source item where it was.
							notificationItem.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => item.Parent));
						}
						itemAdapter.Adaptee.Parent = parent;
						if (notificationItem != null)
						{
							notificationItem.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => item.Parent));
						}
						break;

					default:
						throw new ArgumentOutOfRangeException("operation");
				}

				//Notify internal observers
				OnListChanged(new System.ComponentModel.ListChangedEventArgs(global::System.ComponentModel.ListChangedType.ItemAdded, count));
				// Here ListChanged precedes the observer notice, and the list event carries no
				// item, unlike the other mutators.
				NotifyObserverListChanged(item.GetAdapteeType(), ObserverNotification.Add, count);
			});
		}

		/// <summary>
		/// The delegate writes its result into a captured local, which is returned after
		/// PerformAction.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
		public int IndexOf(IDataItem item)
		{
			int foundIndex = -1;
			DataItemExtensions.PerformAction(delegate
													{
														var itemAdaptee = GetItemAdaptee(item);
														foundIndex = Adaptee.IndexOf(itemAdaptee);
													});

			return foundIndex;
		}

		/// <summary>
		/// Moves the item into this collection at a flat index from 0 to Count, where Count means
		/// append. It is checked as Move, which CheckTargetPrivilege turns into Create for a
		/// parentless item.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
		public virtual void Insert(int index, IDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException();

			//Check if user has permission
			CheckPrivilege(item, PrivilegedOperation.Move);

			DataItemExtensions.PerformAction(delegate
			{
				//Notify external observers
				NotifyObserverListChanging(item.GetAdapteeType(), ObserverNotification.Insert, index);
				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemAdding, index, item));

				var itemNotificationAdapter = item as ISupportPropertyNotification;
				if (itemNotificationAdapter != null)
				{
					itemNotificationAdapter.
						RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => item.Parent));
				}

				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(item);
				Adaptee.Insert(index, itemAdaptee);
				// Hooked only after the adaptee holds the item, so later property changes resolve
				// to a position here.
				HookPropertyNotification(item);

				//Notify internal observers
				NotifyObserverListChanged(item.GetAdapteeType(), ObserverNotification.Insert, index);
				OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index, item));

				if (itemNotificationAdapter != null)
				{
					itemNotificationAdapter.
						RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => item.Parent));
				}
			});
		}

		/// <summary>
		/// Out-of-range indices are ignored without throwing, unlike the indexer setter.
		/// </summary>
		public virtual void RemoveAt(int index)
		{
			IDataItem affectedAdapter = null;
			if (index >= 0 && index < Adaptee.Count)
			{
				// Fetching through GetItemAdapter also hooks the wrapper; it is unhooked again
				// after the removal.
				affectedAdapter = GetItemAdapter(Adaptee[index]);
			}

			if (affectedAdapter != null)
			{
				//Check if user has pivilage
				CheckPrivilege(affectedAdapter, PrivilegedOperation.Delete);

				var adapter = affectedAdapter as ISupportPropertyNotification;
				if (adapter != null)
				{
					adapter.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => affectedAdapter.Parent));
				}

				//Notify external observers
				OnListChanging(
					new DataItemListChangingEventArgs(ListChangingType.ItemDeleting, index, affectedAdapter));
				NotifyObserverListChanging(
					affectedAdapter.GetAdapteeType(),
					ObserverNotification.RemoveAt, index);

				//Perform action
				DataItemExtensions.PerformAction(() => Adaptee.RemoveAt(index));
				UnHookPropertyNotification(affectedAdapter);

				//Notify internal observers
				NotifyObserverListChanged(
					affectedAdapter.GetAdapteeType(),
					ObserverNotification.RemoveAt, index);
				OnListChanged(
					new DataItemListChangedEventArgs(
						System.ComponentModel.ListChangedType.ItemDeleted, index, affectedAdapter));

				if (adapter != null)
				{
					adapter.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => affectedAdapter.Parent));
				}
			}
		}

		/// <summary>
		/// The getter has no range check of its own, so the adaptee indexer decides what an invalid
		/// index does.
		/// </summary>
		public virtual IDataItem this[int index]
		{
			get
			{
				IDataItem adapter = null;
				DataItemExtensions.PerformAction(delegate
				{
						Dionex.Chromeleon.Data.IDataItem itemAdaptee = Adaptee[index];
						adapter = GetItemAdapter(itemAdaptee);
				});
				return adapter;
			}
			// Replaces the item at index as a delete followed by an insert. Delete is checked for
			// the outgoing item and Move for the incoming one. Changing notices for the removal
			// precede those for the addition, and after the swap the Added notices are raised
			// before the Deleted ones. The outgoing item is unhooked before any notice; the
			// incoming one is hooked after the swap.
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				if (index < 0 || index >= Adaptee.Count)
					throw new ArgumentOutOfRangeException();

				IDataItem affectedAdapter = GetItemAdapter(Adaptee[index]);
				ISupportPropertyNotification valueNotification = value as ISupportPropertyNotification;
				ISupportPropertyNotification adapterNotification = affectedAdapter as ISupportPropertyNotification;

				if (affectedAdapter != null)
				{
					//Check if user has pivilage
					CheckPrivilege(affectedAdapter, PrivilegedOperation.Delete);

					UnHookPropertyNotification(affectedAdapter);

					if (adapterNotification != null)
					{
						adapterNotification.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => affectedAdapter.Parent));
					}

					//Notify external observers
					OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemDeleting, index, affectedAdapter));
					NotifyObserverListChanging(affectedAdapter.GetAdapteeType(), ObserverNotification.RemoveAt, index);
				}

				//Check if user has pivilage
				CheckPrivilege(value, PrivilegedOperation.Move);

				if (valueNotification != null)
				{
					valueNotification.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => value.Parent));
				}

				//Notify external observers
				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemAdding, index, value));
				NotifyObserverListChanging(value.GetAdapteeType(), ObserverNotification.Insert, index);

				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(value);
				DataItemExtensions.PerformAction(() => Adaptee[index] = itemAdaptee);
				HookPropertyNotification(value);

				if (adapterNotification != null && affectedAdapter != null)
				{
					adapterNotification.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => affectedAdapter.Parent));
				}

				if (valueNotification != null)
				{
					valueNotification.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => value.Parent));
				}

				//Notify external observers
				OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index, value));
				NotifyObserverListChanged(value.GetAdapteeType(), ObserverNotification.Insert, index);

				if (affectedAdapter != null)
				{
					NotifyObserverListChanged(affectedAdapter.GetAdapteeType(), ObserverNotification.RemoveAt, index);
					OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemDeleted, index, affectedAdapter));
				}
			}
		}

		#endregion

		#region Implementation of ICollection<IDataItem>

		/// <summary>
		/// Always treats the item as a move into this collection, with no copy option. It reports
		/// the flat index equal to the adaptee count before adding.
		/// </summary>
		public virtual void Add(IDataItem item)
		{
			//Check if user has pivilage
			CheckPrivilege(item, PrivilegedOperation.Move);

			int count = Adaptee.Count;
			var notificationItem = item as ISupportPropertyNotification;
			if (notificationItem != null)
			{
				notificationItem.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => item.Parent));
			}

			//Notify external observers
			NotifyObserverListChanging(item.GetAdapteeType(), ObserverNotification.Add, count);
			OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemAdding, count, item));

			Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(item);
			DataItemExtensions.PerformAction(() => Adaptee.Add(itemAdaptee));
			HookPropertyNotification(item);

			//Notify internal observers
			NotifyObserverListChanged(item.GetAdapteeType(), ObserverNotification.Add, count);
			OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, count, item));
			if (notificationItem != null)
			{
				notificationItem.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => item.Parent));
			}
		}

		/// <summary>
		/// Checks and announces every item first, then sends a Reset to each registered observer
		/// type and to ListChanging. It clears the adaptee, unhooks each former item with its
		/// PropertyChanged, and ends with the Reset Changed notices.
		/// </summary>
		public virtual void Clear()
		{
			DataItemExtensions.PerformAction(delegate
			{
				//Make sure that we are able to get the wrapper objects before the events are raised.
				List<Dionex.Chromeleon.Data.IDataItem> itemAdapteeList = Adaptee.ToList();
				foreach (Dionex.Chromeleon.Data.IDataItem itemAdaptee in Adaptee)
				{
					IDataItem adapter = GetItemAdapter(itemAdaptee);

					//Check if user has pivilage
					CheckPrivilege(adapter, PrivilegedOperation.Delete);

					var adapterNotification = adapter as ISupportPropertyNotification;
					if (adapterNotification != null)
					{
						adapterNotification.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => adapter.Parent));
					}
				}

				//Notify external observers
				foreach (Type type in m_Observers.Keys)
				{
					NotifyObserverListChanging(type, ObserverNotification.Clear, -1);
				}
				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.Reset, -1, null));

				Adaptee.Clear();

				foreach (Dionex.Chromeleon.Data.IDataItem itemAdaptee in itemAdapteeList)
				{
					IDataItem adapter = GetItemAdapter(itemAdaptee);
					UnHookPropertyNotification(adapter);

					var adapterNotification = adapter as ISupportPropertyNotification;
					if (adapterNotification != null)
					{
						adapterNotification.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => adapter.Parent));
					}
				}

				//Notify internal observers
				foreach (Type type in m_Observers.Keys)
				{
					NotifyObserverListChanged(type, ObserverNotification.Clear, -1);
				}
				OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, -1, null));
			});
		}

		/// <summary>
		/// Compares underlying adaptee items, so a different wrapper around the same adaptee is
		/// also found.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
		public bool Contains(IDataItem item)
		{
			bool result = false;
			DataItemExtensions.PerformAction(delegate
			{
				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(item);
				result = Adaptee.Contains(itemAdaptee);
			});
			return result;
		}

		/// <summary>
		/// Reads through the indexer, so every copied wrapper is also hooked. The array needs room
		/// for Count items from arrayIndex; otherwise the runtime throws IndexOutOfRangeException.
		/// </summary>
		public void CopyTo(IDataItem[] array, int arrayIndex)
		{
			for (int i = 0; i < Count; i++)
			{
				array[i + arrayIndex] = this[i];
			}
		}

		/// <summary>
		/// Read from the adaptee on every access; it is the bound used for flat indices in Insert.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				DataItemExtensions.PerformAction(() => count = Adaptee.Count);
				return count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				bool result = false;
				DataItemExtensions.PerformAction(() => result = Adaptee.IsReadOnly);
				return result;
			}
		}

		/// <summary>
		/// Changing notices use whatever index the adaptee reports before removal. The Changed
		/// notices and the Parent PropertyChanged follow only when the adaptee reports success, but
		/// the item is unhooked either way.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
		public virtual bool Remove(IDataItem item)
		{
			bool result = false;
			DataItemExtensions.PerformAction(delegate
			{
				Dionex.Chromeleon.Data.IDataItem itemAdaptee = GetItemAdaptee(item);
				int listIndex = Adaptee.IndexOf(itemAdaptee);

				this.CheckPrivilege(item, PrivilegedOperation.Delete);

				var notificationItem = item as ISupportPropertyNotification;
				if (notificationItem != null)
				{
					notificationItem.RaisePropertyChanging(DataItemExtensions.GetPropertyName(() => item.Parent));
				}

				//Notify external observers
				OnListChanging(new DataItemListChangingEventArgs(ListChangingType.ItemDeleting, listIndex, item));
				NotifyObserverListChanging(itemAdaptee.GetType(), ObserverNotification.RemoveAt, listIndex);

				//Perform action
				result = Adaptee.Remove(itemAdaptee);
				UnHookPropertyNotification(item);

				if (result)
				{
					//Notify internal observers
					NotifyObserverListChanged(itemAdaptee.GetType(), ObserverNotification.RemoveAt, listIndex);
					OnListChanged(new DataItemListChangedEventArgs(System.ComponentModel.ListChangedType.ItemDeleted, listIndex, item));

					if (notificationItem != null)
					{
						notificationItem.RaisePropertyChanged(DataItemExtensions.GetPropertyName(() => item.Parent));
					}
				}
			});

			return result;

		}

		#endregion

		#region Implementation of IEnumerable<IDataItem>

		/// <summary>
		/// Lazy: each adaptee item is wrapped, and hooked, only when the enumeration reaches it.
		/// </summary>
		public IEnumerator<IDataItem> GetEnumerator()
		{
			foreach (Dionex.Chromeleon.Data.IDataItem itemAdaptee in Adaptee)
			{
				IDataItem adapter = GetItemAdapter(itemAdaptee);
				yield return adapter;
			}
		}

		#endregion

		#region Implementation of IEnumerable

		/// <summary>
		/// The non-generic enumeration reuses the generic iterator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
