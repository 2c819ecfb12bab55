/*
 * Adapts a Chromeleon component list to IComponentList, wrapping each adaptee component in a
 * Component that receives this list. The wrapper list is built once, on first access. Each
 * wrapper's PropertyChanging and PropertyChanged events become ListChanging and ListChanged events
 * carrying that component's index. Custom field and concentration level definition collections are
 * created lazily over the adaptee. When a concentration level custom field is removed on the
 * adaptee, the matching entry is removed from each component's concentration levels, and changes
 * announced for CustomFieldDefinitions first go through a privilege check on the processing
 * method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using IComponent = Brimerel.Chromeleon.Sdk.Interfaces.Data.IComponent;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    /// <summary>
    /// Chromeleon 7.2 implementation of IComponentList.
    /// </summary>
    internal sealed class ComponentList : NotificationAdapterItem<Dionex.Chromeleon.Data.IComponentList>, IComponentList, ICustomFieldCollectionsProvider
    {
        #region Private fields

        static readonly ILog s_Logger = LogManager.GetLogger(typeof(ComponentList));

        /// <summary>
        /// Built on the first read of CachedList and not rebuilt afterwards; GetSdkWrapper reads
        /// this field directly.
        /// </summary>
        private List<IComponent> m_CachedList;
        private FieldDefinitionCollection m_CustomFieldDefinitionCollectionAdapter;
        private ConcentrationLevelDefinitionCollection m_ConcentrationLevelDefinitionCollectionAdapter;

        #endregion Private fields

        #region Construction and initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="processingMethod"></param>
        /// <param name="adaptee"></param>
        public ComponentList(IProcessingMethod processingMethod, Dionex.Chromeleon.Data.IComponentList adaptee)
            : base(adaptee)
        {
            ProcessingMethod = processingMethod;
            // Lets the handler below remove a deleted concentration level column from every
            // component's SDK collection.
            adaptee.ConcentrationLevelCollection.CustomFieldRemoved += OnAdapteeConcentrationLevelCollectionCustomFieldRemoved;
        }

        void OnAdapteeConcentrationLevelCollectionCustomFieldRemoved(object sender, EventArgs e)
        {
            try
            {
                // Only CustomFieldCollectionEventArgs with a property descriptor are acted on; any
                // other event argument is ignored.
                Dionex.Chromeleon.Data.CustomFieldCollectionEventArgs args = e as Dionex.Chromeleon.Data.CustomFieldCollectionEventArgs;
                if (args != null && args.PropertyDescriptor != null)
                {
                    // Enumerating this list builds the wrapper cache if it does not exist yet. A
                    // component is skipped when its ConcentrationLevels is not the SDK
                    // ConcentrationLevelCollection type, and nothing is removed when the
                    // descriptor has no display name.
                    foreach (IComponent component in this)
                    {
                        var collectionSdk = component.ConcentrationLevels as ConcentrationLevelCollection;
                        if (collectionSdk != null && args.PropertyDescriptor.DisplayName != null)
                        {
                            collectionSdk.Remove(args.PropertyDescriptor.DisplayName);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a removal error does not propagate back
                // into the adaptee's event raise.
                s_Logger.Error("Failed to remove custom field", ex);
            }
        }

        #endregion Construction and initialization

        #region Private implementation

        void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IComponent comp = sender as IComponent;
            if (comp != null)
            {
                // Maps the sending component to its position in the cache; a sender not found in
                // the cache gives -1 and raises no event.
                int index = CachedList.IndexOf(comp);
                if (index >= 0)
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
            }
        }

        void OnComponentPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            IComponent comp = sender as IComponent;
            if (comp != null)
            {
                // Same index lookup as OnComponentPropertyChanged, but reported before the change
                // through ListChanging.
                int index = CachedList.IndexOf(comp);
                if (index >= 0)
                    OnListChanging(new ListChangingEventArgs(ListChangingType.ItemChanging, index));
            }
        }

        /// <summary>
        /// Set once by the constructor; when it is null, NotifyPropertyChanging skips the privilege
        /// check.
        /// </summary>
        internal IProcessingMethod ProcessingMethod { get; private set; }

        private List<IComponent> CachedList
        {
            get
            {
                if (m_CachedList == null)
                {
                    m_CachedList = new List<IComponent>();
                    foreach (Dionex.Chromeleon.Data.IComponent adapteeComponent in Adaptee)
                    {
                        // Each wrapper receives this list and is hooked to the two handlers above,
                        // so its property notifications surface as item-level list events.
                        var wrapper = new Component(this, adapteeComponent);
                        wrapper.PropertyChanging += OnComponentPropertyChanging;
                        wrapper.PropertyChanged += OnComponentPropertyChanged;
                        m_CachedList.Add(wrapper);
                    }
                }

                return m_CachedList;
            }
        }

        /// <summary>
        /// Calls all delegates registered for the ListChanged event.  The index affected
        /// is the index of the Component within this list.
        /// </summary>
        /// <param name="e">Additional information</param>
        private void OnListChanged(ListChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<ListChangedEventArgs> ListChangedLocal = ListChanged;
            if (ListChangedLocal != null)
                ListChangedLocal(this, e);
        }

        /// <summary>
        /// Calls all delegates registered for the ListChanging event.  The index affected
        /// is the index of the Component within this list.
        /// </summary>
        /// <param name="e">Additional information</param>
        private void OnListChanging(ListChangingEventArgs e)
        {
            var listChangingLocal = ListChanging;
            if (listChangingLocal != null)
                listChangingLocal(this, e);
        }

        #endregion Private implementation

        /// <summary>
        /// Get the SDK wrapper for the given Chromeleon 7 adaptee item.
        /// </summary>
        /// <param name="adaptee">The adaptee item in Chromeleon 7.</param>
        /// <returns>Returns an SDK wrapper object for the item from teh adaptee.</returns>
        internal IComponent GetSdkWrapper(Dionex.Chromeleon.Data.IComponent adaptee)
        {
            // Returns null when the cache has not been built yet, because the null-conditional
            // skips the search rather than building the cache. Otherwise it matches by reference
            // equality on the adaptee.
            return m_CachedList?.FirstOrDefault((c) => ((c as IAdapterItem<Dionex.Chromeleon.Data.IComponent>).Adaptee == adaptee));
        }

        #region IDataInterface members

        protected override void NotifyPropertyChanging(string info)
        {
            // Only notifications that CheckPropertyName matches to CustomFieldDefinitions trigger
            // the ManageComponentVariables check, and that check runs before the base notification
            // is raised.
            if (ProcessingMethod != null && CheckPropertyName(info, () => CustomFieldDefinitions))
            {                
                ProcessingMethod.CheckPrivilege("ManageComponentVariables");                
            }
            base.NotifyPropertyChanging(info);
        }

        #endregion IDataInterface members

        #region IEnumerable implementation

        /// <summary>
        /// Method to return the IEnumerator.
        /// </summary>
        /// <returns>Returns the object to iterate over the collection.</returns>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        #endregion
        #region IComponentList members

        /// <summary>
        /// ConcentrationLevelDefinitions defined per component.
        /// </summary>
        public IConcentrationLevelDefinitionCollection ConcentrationLevelDefinitions
        {
            get
            {
                //lazy instantiation
                if (m_ConcentrationLevelDefinitionCollectionAdapter == null)
                {
                    // Created on first read and reused afterwards, wrapping the adaptee's
                    // concentration level collection.
                    m_ConcentrationLevelDefinitionCollectionAdapter = new ConcentrationLevelDefinitionCollection(Adaptee.ConcentrationLevelCollection);
                }

                return m_ConcentrationLevelDefinitionCollectionAdapter;
            }
        }

        /// <summary>
        /// CustomFieldDefinitions defined within the method editor for Components.
        /// </summary>
        public IFieldDefinitionCollection CustomFieldDefinitions
        {
            get
            {
                //lazy instantiation
                if (m_CustomFieldDefinitionCollectionAdapter == null)
                {
                    // The adaptee is cast to IPeakIdentificationList to reach its custom field
                    // collection. The definitions are created with this list and the Component
                    // field definition context.
                    m_CustomFieldDefinitionCollectionAdapter = new FieldDefinitionCollection(((Dionex.Chromeleon.Data.IPeakIdentificationList)Adaptee).CustomFieldCollection, this, (FieldDefinitionContext.Component));
                    // Registers the new collection with HookChildListNotification under the
                    // CustomFieldDefinitions property, the same name NotifyPropertyChanging tests
                    // for.
                    HookChildListNotification(m_CustomFieldDefinitionCollectionAdapter, () => CustomFieldDefinitions);
                }
                return m_CustomFieldDefinitionCollectionAdapter;
            }
        }

        /// <summary>
        /// Implements the indexer from IList.
        /// </summary>
        /// <param name="index">Index to retrieve.</param>
        /// <returns>Returns the instance at the requested index.</returns>
        public IComponent this[int index]
        {
            get
            {
                // Unlike the audit trail message list, an out-of-range index is not mapped to
                // null; the List indexer throws ArgumentOutOfRangeException.
                return CachedList[index];
            }
        }

        #endregion IComponentList members

        #region ICollection implementation
        /// <summary>
        /// Method to return the IEnumerator.
        /// </summary>
        /// <returns>Returns the object to iterate over the collection.</returns>
        System.Collections.Generic.IEnumerator<IComponent> IEnumerable<IComponent>.GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        #endregion ICollection implementation

        #region IListEventBindings

        /// <summary>
        /// Raised with ItemChanged and the component's index after a component property changes.
        /// </summary>
        public event EventHandler<ListChangedEventArgs> ListChanged;

        public event EventHandler<ListChangingEventArgs> ListChanging;

        IEnumerable<ICustomFieldCollection> ICustomFieldCollectionsProvider.GetCustomFieldCollections()
        {
            // Lazily yields each component's CustomFields in list order, enumerating through the
            // wrapper cache.
            return this.Select(comp => comp.CustomFields);
        }

        #endregion IListEventBindings
    }
}
