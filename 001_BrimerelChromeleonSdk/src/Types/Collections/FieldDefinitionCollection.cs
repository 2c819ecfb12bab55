/*
 * Presents a Chromeleon custom field collection as an SDK field definition collection, wrapping
 * each field in a numeric, string or date/time definition that is created on first access and
 * cached by short name. Add and Remove bracket the underlying change with a ListChanging event
 * before it and a ListChanged event after it. When a collections provider is given, the same pair
 * of events is also raised on each value collection it returns that is a CustomFieldCollection, so
 * listeners can drop cached data. Affected indices are captured before the change, then changing
 * events fire, the adaptee is modified, the cache is updated, and changed events fire. Index
 * access and Remove also need the adaptee to be an IList<IField>, and throw SdkException
 * otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICustomField = Dionex.Chromeleon.Data.ICustomField;
using ICustomFieldCollection = Dionex.Chromeleon.Data.ICustomFieldCollection;
using ITypeNumeric = Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;
using ITypeString = Dionex.Chromeleon.Common.DataTypes.ITypeString;
using ITypeDateTime = Dionex.Chromeleon.Common.DataTypes.ITypeDateTime;

namespace Brimerel.Chromeleon.Sdk.Types.Collections
{
	internal class FieldDefinitionCollection : IFieldDefinitionCollection, IListNotifications
	{
		#region Private Types

		/// <summary>
		/// Pairs a value collection with the index that a pending add or remove affects in it,
		/// captured once so the changing and changed events report the same index.
		/// </summary>
		private class NotificationInfo
		{
			public NotificationInfo(Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections.ICustomFieldCollection collection, int affectedIndex)
			{
				Collection = collection;
				AffectedIndex = affectedIndex;
			}

			#region Public Properties

			public Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections.ICustomFieldCollection Collection { get; private set; }
			public int AffectedIndex { get; private set; }

			#endregion
		}
		#endregion

		protected FieldDefinitionContext CollectionContext { get; set; }
		protected ICustomFieldCollectionsProvider CollectionsProvider { get; set; }

		/// <summary>
		/// Wrapper cache keyed by field name, so repeated lookups of one field return the same
		/// wrapper instance until Remove evicts it.
		/// </summary>
		readonly Dictionary<string, IFieldDefinition> m_CachedAdapters = new System.Collections.Generic.Dictionary<string, IFieldDefinition>();

		protected IDictionary<string, IFieldDefinition> CachedAdapters
		{
			get { return m_CachedAdapters; }
		}

		/// <summary>
		/// Most members dereference this without a null check; only the integer indexer returns
		/// null when it is absent.
		/// </summary>
		protected ICustomFieldCollection FieldCollectionAdaptee { get; set; }

		internal FieldDefinitionCollection(ICustomFieldCollection fieldCollectionAdaptee, FieldDefinitionContext context)
		{
			FieldCollectionAdaptee = fieldCollectionAdaptee;
			CollectionContext = context;
		}

		/// <summary>
		/// Supplying a provider turns on notifications to the value collections in Add and Remove;
		/// without one, only this collection's own events fire.
		/// </summary>
		internal FieldDefinitionCollection(ICustomFieldCollection fieldCollectionAdaptee, ICustomFieldCollectionsProvider collectionsProvider, FieldDefinitionContext context)
			: this(fieldCollectionAdaptee, context)
		{
			CollectionsProvider = collectionsProvider;
		}

		#region IFieldDefinitions

		#region List Methods

		public IFieldDefinition this[int index]
		{
			get
			{
				if (FieldCollectionAdaptee == null)
				{
					return null;
				}

				// Primitive check to see whether the index is valid.  This is required as the underlying collection here
				// can be non-generic - just enumerable.
				var items = FieldCollectionAdaptee as IList<IField>;
				if (items == null)
				{
					throw new SdkException(Resources.InternalError);
				}

				// For example, with Count 3 only indices 0 to 2 pass, and index 3 throws.
				if (index < 0 || index >= items.Count)
				{
					throw new ArgumentOutOfRangeException();
				}

				var adaptee = items[index];

				IFieldDefinition result;
				// The lookup uses the adaptee's ShortName, while the store below uses the
				// wrapper's Name.
				if (!CachedAdapters.TryGetValue(adaptee.ShortName, out result))
				{
					result = GetAdapter(adaptee);
					if (result != null)
					{
						m_CachedAdapters.Add(result.Name, result);
					}
				}

				return result;
			}
		}

		#endregion

		#region Add Methods

		public IFieldDefinition Add(string name, string description, Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeString typeString)
		{
			var typeAdapter = typeString as ITypeAdapter;
			if (typeAdapter == null)
			{
				throw new SdkException(Resources.InternalError);
			}

			// The string length limit is checked before any event is raised, so a rejected add
			// leaves listeners and the adaptee untouched.
			if (typeString.MaxLength > TypeFactory.CustomVariableMaxStringLength)
			{
				throw new InvalidOperationException(string.Format(Resources.CustomStringVariableLengthViolation, TypeFactory.CustomVariableMaxStringLength));
			}

			return Add(name, description, typeAdapter);
		}

		public IFieldDefinition Add(string name, string description, Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeNumeric typeNumeric)
		{
			var typeAdapter = typeNumeric as ITypeAdapter;
			if (typeAdapter == null)
			{
				throw new SdkException(Resources.InternalError);
			}

			return Add(name, description, typeAdapter);
		}

		public IFieldDefinition Add(string name, string description, Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeDateTime typeDateTime)
		{
			var typeAdapter = typeDateTime as ITypeAdapter;
			if (typeAdapter == null)
			{
				throw new SdkException(Resources.InternalError);
			}

			return Add(name, description, typeAdapter);
		}

		/// <summary>
		/// Shared path for the three typed Add overloads, after each has unwrapped its SDK type
		/// into an ITypeAdapter.
		/// </summary>
		IFieldDefinition Add(string name, string description, ITypeAdapter typeAdapter)
		{
			// check whether this new CF will trigger events in any existing CF collection
			List<NotificationInfo> customFieldCollectionInfoList = null;
			if (CollectionsProvider != null)
			{
				// A new field's value is appended to each value collection, so its current Count
				// is the index it will get; a collection holding 4 fields is notified for index 4.
				// This is snapshotted before the add, while counts are still unchanged.
				customFieldCollectionInfoList = CollectionsProvider.GetCustomFieldCollections().Select(
					customFieldCollection => new NotificationInfo(customFieldCollection, customFieldCollection.Count)).ToList();
			}

			// The new field is appended, so its index equals the count before the add.
			var affectedIndex = FieldCollectionAdaptee.Count;

            // send notification - so client can clear cached data etc...
			OnListChanging(new ListChangingEventArgs(ListChangingType.ItemAdding, affectedIndex));    // send notification

			// send notification to all affected CF collections - so client can clear cached data etc...
			if (customFieldCollectionInfoList != null)
			{
				RaiseCustomFieldCollectionChanging(ListChangingType.ItemAdding, customFieldCollectionInfoList);
			}

            var result = FieldCollectionAdaptee.Add(name, description, typeAdapter.Adaptee);
            // The field's value item type is taken from this collection's context before the
            // wrapper is built.
            result.ValueItemType = CollectionContext.GetValueItemType();

			var fieldDefinition = CreateFieldDefinition(result);

			// Dictionary.Add throws ArgumentException if a wrapper with this name is already
			// cached.
			CachedAdapters.Add(fieldDefinition.Name, fieldDefinition);

			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, affectedIndex)); // send notification

			// send notification to all affected CF collections - so client can clean cached data etc...
			if (customFieldCollectionInfoList != null)
			{
				RaiseCustomFieldCollectionChanged(ListChangedType.ItemAdded, customFieldCollectionInfoList);
			}

			return fieldDefinition;
		}

		#endregion

		#region Contains Methods

		public bool Contains(string name)
		{
			// string.Equals compares ordinally and case-sensitively, so names differing only in
			// case do not match.
			var match = FieldCollectionAdaptee.FirstOrDefault(cf => string.Equals(cf.ShortName, name));
			return match != null;
		}

		#endregion

		#region Count Methods

		public int Count
		{
			get { return FieldCollectionAdaptee.Count; }
		}

		#endregion

		#region Get Methods

		public IFieldDefinition this[string name]
		{
			get
			{
				// An unknown name yields null rather than an exception.
				if (!Contains(name))
				{
					return null;
				}

				IFieldDefinition result = null;

				var adaptee = FieldCollectionAdaptee.FirstOrDefault(cf => string.Equals(cf.ShortName, name));
				if (adaptee != null)
				{
					if (!CachedAdapters.TryGetValue(name, out result))
					{
						result = GetAdapter(adaptee);
						if (result != null)
						{
							m_CachedAdapters.Add(name, result);
						}
					}
				}
				else
				{
					m_CachedAdapters.Remove(name);
				}

				return result;
			}
		}

		/// <summary>
		/// Lazy iterator: wrappers are built and cached as enumeration advances, so a partial
		/// enumeration caches only the fields it reached.
		/// </summary>
		public IEnumerator<IFieldDefinition> GetEnumerator()
		{
		    var fieldCollectionEnumerator = FieldCollectionAdaptee.GetEnumerator();

			while (fieldCollectionEnumerator.MoveNext())
			{
			    var adaptee = fieldCollectionEnumerator.Current;

				IFieldDefinition adapter = null;
				if (!CachedAdapters.TryGetValue(adaptee.ShortName, out adapter))
				{
					adapter = GetAdapter(adaptee);
					if (adapter != null)
					{
						CachedAdapters.Add(adaptee.ShortName, adapter);
					}
				}

			    if (adapter == null)
			    {
			        continue;
			    }
			    yield return adapter;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

        #endregion

		#region Remove Methods

		/// <summary>
		/// Returns false when no field has this short name; otherwise returns whatever the
		/// adaptee's Remove reports.
		/// </summary>
		public bool Remove(string name)
		{
			var target = FieldCollectionAdaptee.FirstOrDefault(cf => string.Equals(cf.ShortName, name));
			if (target != null)
			{
				// check whether this CF will trigger events in any existing CF collection
				List<NotificationInfo> customFieldCollectionInfoList = null;
				if (CollectionsProvider != null)
				{
					customFieldCollectionInfoList = new List<NotificationInfo>();
					// Only value collections that currently hold the field are notified, each with
					// that field's position in it, looked up before removal.
					foreach (var customFieldCollection in CollectionsProvider.GetCustomFieldCollections())
					{
						var customFieldSdk = customFieldCollection[name];
						if (customFieldSdk != null)
						{
							// ToList enumerates the whole value collection to find the wrapper's
							// position.
							var collectionIndex = customFieldCollection.ToList().IndexOf(customFieldSdk);
							var entry = new NotificationInfo(customFieldCollection, collectionIndex);
							customFieldCollectionInfoList.Add(entry);
						}
					}
				}

				// we need to remove the adaptee from the collection using its Remove method 
				// as calling Adaptee.Remove won't send notifications and events...
				var adaptees = FieldCollectionAdaptee as IList<IField>;
				if (adaptees == null)
				{
					throw new SdkException(Resources.InternalError);
				}

                // Save the index of item to be deleted
				var affectedIndex = adaptees.IndexOf(target);

                // send notification so client can cache values, etc.
			    OnListChanging(new ListChangingEventArgs(ListChangingType.ItemDeleting, affectedIndex));

				// send notification to all CF collections - so client can cache values etc...
				if (customFieldCollectionInfoList != null)
				{
					RaiseCustomFieldCollectionChanging(ListChangingType.ItemDeleting, customFieldCollectionInfoList);
				}

				// The field was found by ShortName, but the adaptee removes it by MappingName.
				var result = FieldCollectionAdaptee.Remove(target.MappingName);
			    // When the adaptee reports failure, the changing events have already fired, but no
			    // changed event follows and the cached wrapper stays.
			    if (result)
			    {
			        m_CachedAdapters.Remove(name);

					// notify everyone...
			        OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, affectedIndex));

					// send notification to all CF collections - so client can clean cached values etc...
					if (customFieldCollectionInfoList != null)
					{
						RaiseCustomFieldCollectionChanged(ListChangedType.ItemDeleted, customFieldCollectionInfoList);
					}
			    }

				return result;
			}

			return false;
		}

		#endregion

		#endregion

		/// <summary>
		/// Receivers that are not CustomFieldCollection instances get no event and no error.
		/// </summary>
		static void RaiseCustomFieldCollectionChanging(ListChangingType type, IEnumerable<NotificationInfo> receivers)
		{
			foreach (var collection in receivers)
			{
				var c = collection.Collection as CustomFieldCollection;
				if (c != null)
				{
					c.RaiseListChanging(type, collection.AffectedIndex);
				}
			}
		}

		static void RaiseCustomFieldCollectionChanged(ListChangedType type, IEnumerable<NotificationInfo> receivers)
		{
			foreach (var collection in receivers)
			{
				var c = collection.Collection as CustomFieldCollection;
				if (c != null)
				{
					c.RaiseListChanged(type, collection.AffectedIndex);
				}
			}
		}

		#region Type Adapters

		/// <summary>
		/// Supports only ICustomField instances whose type is numeric, string or date/time;
		/// anything else throws SdkException.
		/// </summary>
		protected static IFieldDefinition GetAdapter(IField field)
		{
            var cf = field as ICustomField;
            if (cf != null)
            {
                if (cf.TypeDefinition is ITypeNumeric)
                {
                    return new NumericFieldDefinition(cf);
                }
                if (cf.TypeDefinition is ITypeString)
                {
                    return new StringFieldDefinition(cf);
                }
                if (cf.TypeDefinition is ITypeDateTime)
                {
                    return new DateTimeFieldDefinition(cf);
                }
            }

			throw new SdkException(Resources.InternalError);
		}

		#endregion

		/// <summary>
		/// Used by Add on the field the adaptee just created; an unsupported type throws
		/// NotSupportedException instead of SdkException.
		/// </summary>
		static IFieldDefinition CreateFieldDefinition(ICustomField customField)
		{
			IFieldDefinition newField = null;

			// create the SDK wrappers
			if (customField.TypeDefinition is ITypeNumeric)
			{
				newField = new NumericFieldDefinition(customField);
			}
			else if (customField.TypeDefinition is ITypeDateTime)
			{
				newField = new DateTimeFieldDefinition(customField);
			}
			else if (customField.TypeDefinition is ITypeString)
			{
				newField = new StringFieldDefinition(customField);
			}
			else
			{
				throw new NotSupportedException();
			}

			return newField;
		}

        #region INotifyListChanging and INotifyListChanged Implementation

        public event EventHandler<ListChangedEventArgs> ListChanged;

	    /// <summary>
	    /// Raises the ListChanged event.
	    /// </summary>
	    protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call consistent if a
            // handler unsubscribes in between.
            var handler = ListChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<ListChangingEventArgs> ListChanging;

	    /// <summary>
	    /// Raises the ListChanging event.
	    /// </summary>
	    protected virtual void OnListChanging(ListChangingEventArgs e)
        {
            var handler = ListChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
	}
}
