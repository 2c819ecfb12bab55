/*
 * Adds and removes custom fields on a wrapped field collection, keeping a matching adapter cache
 * and list-change events in step. Each Add overload follows the same steps. It raises ItemAdding
 * at the current count and creates the field with the context's value item type. It then finds the
 * new field's value by short name in the value collection, sets its initial value, and wraps,
 * hooks and caches it before raising ItemAdded. Remove finds the field by short name, locates its
 * index through IList and deletes it by mapping name; only on success does it unhook and drop the
 * cached adapter and raise ItemDeleted. Every mutating call throws InvalidOperationException when
 * no field collection was supplied.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Types.Collections
{
    /// <summary>
    /// A collection of custom fields that support adding and removing fields.
    /// </summary>
    internal class ParentCustomFieldCollection : CustomFieldCollection, IParentCustomFieldCollection
    {
        /// <summary>
        /// The base class receives null for its field collection, so the field collection is kept
        /// here in FieldCollectionAdaptee. The context decides the value item type stamped on every
        /// field added later.
        /// </summary>
        public ParentCustomFieldCollection(Dionex.Chromeleon.Data.ICustomFieldCollection fieldCollectionAdaptee,
            ICustomFieldValueCollection fieldValueCollectionAdaptee, FieldDefinitionContext context)
            : base(null, fieldValueCollectionAdaptee)
        {
            CollectionContext = context;
            FieldCollectionAdaptee = fieldCollectionAdaptee;
        }

        #region Protected Members

        protected FieldDefinitionContext CollectionContext { get; set; }

        protected Dionex.Chromeleon.Data.ICustomFieldCollection FieldCollectionAdaptee { get; set; }

        #endregion

        #region IParentCustomFieldCollection members

        public void Add(string name, string description, Interfaces.Types.ITypeNumeric typeNumeric, double? value)
        {
            if (FieldCollectionAdaptee == null)
            {
                throw new InvalidOperationException();
            }

            // The count before adding is the position reported to listeners, so adding to a
            // collection of three fields reports index 3 in both the changing and the changed
            // event.
            var index = FieldCollectionAdaptee.Count;

            OnListChanging(new ListChangingEventArgs(ListChangingType.ItemAdding, index));

            var adapter = FieldCollectionAdaptee.Add(name, description, typeNumeric.GetAdaptee());

            // Setting the value item type right after creation ties the new field to the
            // collection's context before its value is read back.
            adapter.ValueItemType = CollectionContext.GetValueItemType();

            // The value entry is found by the same short name passed to Add. If the value
            // collection does not hold it, the field has already been added, but the call throws
            // and no ItemAdded event is raised.
            var adaptedValue = FieldValueCollectionAdaptee.GetByShortName(name);

            if (adaptedValue == null)
            {
                throw new InvalidOperationException();
            }

            // The value must be numeric for a numeric type; a mismatch throws before any value is
            // written.
            var numericValue = adaptedValue.Value as Dionex.Chromeleon.Common.DataTypes.INumericValue;

            if (numericValue == null)
            {
                throw new InvalidOperationException();
            }

            numericValue.Value = value;

            // GetAdapter receives null for its first argument. The resulting adapter is hooked for
            // property notifications before it is cached under the field name.
            var newItem = GetAdapter(null, adaptedValue);

            HookPropertyNotification(newItem);
            CachedAdapters.Add(name, newItem);

            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        public void Add(string name, string description, Interfaces.Types.ITypeString typeString, string value)
        {
            if (FieldCollectionAdaptee == null)
            {
                throw new InvalidOperationException();
            }

            // The length limit is checked before any event or change, so an oversized string type
            // leaves the collection untouched; the exception message names the limit.
            if (typeString.MaxLength > TypeFactory.CustomVariableMaxStringLength)
            {
                throw new InvalidOperationException(
                    string.Format(Resources.CustomStringVariableLengthViolation, TypeFactory.CustomVariableMaxStringLength));
            }

            var index = FieldCollectionAdaptee.Count;

            OnListChanging(new ListChangingEventArgs(ListChangingType.ItemAdding, index));

            var adapter = FieldCollectionAdaptee.Add(name, description, typeString.GetAdaptee());

            adapter.ValueItemType = CollectionContext.GetValueItemType();

            var adaptedValue = FieldValueCollectionAdaptee.GetByShortName(name);

            if (adaptedValue == null)
            {
                throw new InvalidOperationException();
            }

            var stringValue = adaptedValue.Value as Dionex.Chromeleon.Common.DataTypes.IStringValue;

            if (stringValue == null)
            {
                throw new InvalidOperationException();
            }

            stringValue.Value = value;

            var newItem = GetAdapter(null, adaptedValue);

            HookPropertyNotification(newItem);            
            CachedAdapters.Add(name, newItem);

            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        public void Add(string name, string description, Interfaces.Types.ITypeDateTime typeDateTime, DateTime? value)
        {
            if (FieldCollectionAdaptee == null)
            {
                throw new InvalidOperationException();
            }

            var index = FieldCollectionAdaptee.Count;

            OnListChanging(new ListChangingEventArgs(ListChangingType.ItemAdding, index));

            var adapter = FieldCollectionAdaptee.Add(name, description, typeDateTime.GetAdaptee());

            adapter.ValueItemType = CollectionContext.GetValueItemType();

            var adaptedValue = FieldValueCollectionAdaptee.GetByShortName(name);

            if (adaptedValue == null)
            {
                throw new InvalidOperationException();
            }

            var dateTimeValue = adaptedValue.Value as Dionex.Chromeleon.Common.DataTypes.IDateTimeValue;

            if (dateTimeValue == null)
            {
                throw new InvalidOperationException();
            }

            dateTimeValue.Value = value;

            var newItem = GetAdapter(null, adaptedValue);

            HookPropertyNotification(newItem);
            CachedAdapters.Add(name, newItem);

            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        public bool Remove(string name)
        {
            if (FieldCollectionAdaptee == null)
            {
                throw new InvalidOperationException();
            }

            // string.Equals on two strings is an ordinal, case-sensitive match, so "Batch" does
            // not remove "batch". An unknown name returns false without raising any event.
            var fieldToRemove = FieldCollectionAdaptee.FirstOrDefault(cf => string.Equals(cf.ShortName, name));

            if (fieldToRemove == null)
            {
                return false;
            }

            // The index for the events can only be found through IList. A field collection that is
            // not an IList raises SdkException before anything is announced or removed.
            var list = FieldCollectionAdaptee as System.Collections.Generic.IList<IField>;

            if (list == null)
            {
                throw new Interfaces.Common.SdkException(Resources.InternalError);
            }

            var index = list.IndexOf(fieldToRemove);

            OnListChanging(new ListChangingEventArgs(ListChangingType.ItemDeleting, index));

            // Deletion goes by MappingName, while the lookup above and the adapter cache use
            // ShortName.
            var removedItem = FieldCollectionAdaptee.Remove(fieldToRemove.MappingName);

            // When the underlying removal reports false, ItemDeleting has already been raised, but
            // no ItemDeleted follows and the cache is left as it was.
            if (removedItem)
            {
                if (CachedAdapters.ContainsKey(name))
                {
                    UnHookPropertyNotification(CachedAdapters[name]);
                }
                
                CachedAdapters.Remove(name);
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }

            return removedItem;
        }

        #endregion
    }
}
