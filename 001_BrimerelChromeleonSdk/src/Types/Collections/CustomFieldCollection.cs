/*
 * Adapts a Chromeleon custom field value collection into typed ICustomField adapters (numeric,
 * string or date/time). The adapters can be read by position, read by short name, or enumerated.
 * Adapters are created lazily and cached by name, and each new one is subscribed to its property
 * notifications. A property change on a field is therefore re-raised as ItemChanging/ItemChanged
 * with that field's position. A null value collection behaves as empty: Count is 0, lookups return
 * null and the cache is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Properties;

using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Common.DataTypes;

using ICustomField = Brimerel.Chromeleon.Sdk.Interfaces.Types.ICustomField;
using ICustomFieldCollection = Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections.ICustomFieldCollection;
using ITypeNumeric = Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;
using ITypeString = Dionex.Chromeleon.Common.DataTypes.ITypeString;
using ITypeDateTime = Dionex.Chromeleon.Common.DataTypes.ITypeDateTime;

namespace Brimerel.Chromeleon.Sdk.Types.Collections
{
  internal class CustomFieldCollection : 
    ICustomFieldCollection, 
    IListNotifications
  {
    #region Private Variables

    /// <summary>
    /// The owner is passed unchanged into every adapter that GetAdapter creates.
    /// </summary>
    private readonly ISupportCustomFields m_SupportCustomFields;
    /// <summary>
    /// Cached adapters are keyed by the field's short name or by the adapter's Definition.Name,
    /// depending on which member filled the entry.
    /// </summary>
    private readonly Dictionary<String, ICustomField> m_CachedAdapters =
      new Dictionary<String, ICustomField>();

    #endregion

    #region Constructor

    public CustomFieldCollection(ISupportCustomFields supportCustomFields, ICustomFieldValueCollection fieldValueCollectionAdaptee)
    {
      m_SupportCustomFields = supportCustomFields;
      FieldValueCollectionAdaptee = fieldValueCollectionAdaptee;
    }

    #endregion

    #region Protected Properties

    protected IDictionary<String, ICustomField> CachedAdapters
    {
      get { return m_CachedAdapters; }
    }

    protected ICustomFieldValueCollection FieldValueCollectionAdaptee { get; set; }

    #endregion

    #region Public Properties
    public ICustomField this[int index]
    {
      get 
      {
        if (FieldValueCollectionAdaptee == null)
        {
          CachedAdapters.Clear();
          return null;
        }        
        ICustomField adapter = null;
        // Positional access needs the adaptee to also be an IList. If it isn't, the call fails
        // with an SdkException instead of enumerating.
        IList<ICustomFieldValue> fieldValueCollectionAdaptee = FieldValueCollectionAdaptee as IList<ICustomFieldValue>;
        if (fieldValueCollectionAdaptee == null)
        {
          throw new Interfaces.Common.SdkException(Resources.InternalError);
        }

        // Valid indexes are 0 to Count-1, so with four values index 4 throws.
        if (index < 0 || index >= fieldValueCollectionAdaptee.Count)
        {
          throw new ArgumentOutOfRangeException();
        }
        ICustomFieldValue fieldValue = fieldValueCollectionAdaptee[index];
        // The cache is checked by the value's ShortName, while the new adapter is stored under its
        // Definition.Name.
        if (!CachedAdapters.TryGetValue(fieldValue.CustomField.ShortName, out adapter))
        {
          adapter = GetAdapter(m_SupportCustomFields, fieldValue);
          if (adapter != null)
          {
            CachedAdapters.Add(adapter.Definition.Name, adapter);
          }
        }        
        return adapter;             
      }
    }

    public Int32 Count
    {
      get 
      {
        if (FieldValueCollectionAdaptee == null)
        {
          return 0;
        }

        return FieldValueCollectionAdaptee.Count; 
      }
    }

    #endregion

    #region Public Methods

    public Boolean Contains(String name)
    {
      // With no value collection, every cached adapter is unhooked before the cache is emptied, so
      // stale adapters no longer forward events here.
      if (FieldValueCollectionAdaptee == null)
      {
        foreach (ICustomField customField in CachedAdapters.Values)
        {
          UnHookPropertyNotification(customField);
        }
        CachedAdapters.Clear();
        return false;
      }

      // Ordinal, case-sensitive match against each value's field short name.
      ICustomFieldValue customFieldValue = FieldValueCollectionAdaptee.FirstOrDefault(cf => String.Equals(cf.CustomField.ShortName, name));
      return (customFieldValue != null);
    }

    public ICustomField this[string name]
    {
      get
      {
        if (FieldValueCollectionAdaptee == null)
        {
          CachedAdapters.Clear();
          return null;
        }

        ICustomField item = null;
        // Uses the same ordinal short-name match as Contains. A hit returns the cached adapter or
        // creates and caches one under the requested name.
        var customFieldValue = FieldValueCollectionAdaptee.FirstOrDefault(cf => String.Equals(cf.CustomField.ShortName, name));
        if (customFieldValue != null)
        {
          if (!CachedAdapters.TryGetValue(name, out item))
          {
            item = GetAdapter(m_SupportCustomFields, customFieldValue);
            if (item != null)
            {
              CachedAdapters.Add(name, item);
            }
          }
        }
        else
        {
          // A name that has left the value collection has its cached adapter unhooked and evicted,
          // and null is returned to the caller.
          if (CachedAdapters.TryGetValue(name, out item))
          {
            // Detaching the handlers stops later property changes on the dropped adapter from
            // producing list events with a position that no longer exists.
            this.UnHookPropertyNotification(item);
          }
          CachedAdapters.Remove(name);
          item = null;
        }
        return item;
      }
    }

    /// <summary>
    /// This is an iterator, so the null check, the cache clearing and any adapter creation run on
    /// the first MoveNext, not when GetEnumerator is called.
    /// </summary>
    public IEnumerator<ICustomField> GetEnumerator()
    {
      if (FieldValueCollectionAdaptee == null)
      {
        foreach (ICustomField customField in CachedAdapters.Values)
        {
          UnHookPropertyNotification(customField);
        }
        CachedAdapters.Clear();
        yield break;
      }

      // Items are yielded in the adaptee's order. Adapters missing from the cache are created and
      // cached during the walk.
      foreach (var fieldValue in FieldValueCollectionAdaptee)
      {
        ICustomField item = null;
        if (!CachedAdapters.TryGetValue(fieldValue.CustomField.ShortName, out item))
        {
          item = GetAdapter(m_SupportCustomFields, fieldValue);
          if (item != null)
          {
            CachedAdapters.Add(fieldValue.CustomField.ShortName, item);
          }
        }
        if (item != null)
        {
          yield return item;
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

    #region IListNotifications Members

    public event EventHandler<ListChangedEventArgs> ListChanged;

    public event EventHandler<ListChangingEventArgs> ListChanging;

    #endregion

    #region Internal Methods

    /// <summary>
    /// Lets code in the same assembly announce list changes through this collection's ListChanging
    /// event.
    /// </summary>
    internal void RaiseListChanging(ListChangingType type, int index)
    {
      OnListChanging(new ListChangingEventArgs(type, index));
    }

    /// <summary>
    /// Counterpart of RaiseListChanging that forwards to the ListChanged event.
    /// </summary>
    internal void RaiseListChanged(ListChangedType type, int index)
    {
      OnListChanged(new ListChangedEventArgs(type, index));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Removing handlers that were never attached has no effect, so this can be called on any
    /// adapter. Adapters without IPropertyNotifications are ignored.
    /// </summary>
    protected void UnHookPropertyNotification(ICustomField customField)
    {
      var propNotification = customField as IPropertyNotifications;
      if (propNotification != null)
      {
        propNotification.PropertyChanging -= OnCustomFieldPropertyChanging;
        propNotification.PropertyChanged -= OnCustomFieldPropertyChanged;
      }
    }


    /// <summary>
    /// Subscribing twice would deliver each change twice. GetAdapter calls this once for each
    /// adapter it creates.
    /// </summary>
    protected void HookPropertyNotification(ICustomField customField)
    {
      var propNotification = customField as IPropertyNotifications;
      if (propNotification != null)
      {
        propNotification.PropertyChanging += OnCustomFieldPropertyChanging;
        propNotification.PropertyChanged += OnCustomFieldPropertyChanged;
      }
    }

    protected virtual void OnListChanged(ListChangedEventArgs e)
    {
      var handler = ListChanged;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnListChanging(ListChangingEventArgs e)
    {
      EventHandler<ListChangingEventArgs> handler = ListChanging;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// The type definition is tested in order: numeric, then string, then date/time. Any other type
    /// throws SdkException. A returned adapter is never null and is always already hooked.
    /// </summary>
    protected ICustomField GetAdapter(ISupportCustomFields supportCustomFields, ICustomFieldValue fieldValue)
    {
      if (fieldValue == null)
      {
        throw new ArgumentNullException("fieldValue");
      }

      ICustomField adapter = null;
      if (fieldValue.CustomField.TypeDefinition is ITypeNumeric)
      {
        adapter = new NumericCustomField(supportCustomFields, fieldValue);
      }
      else if (fieldValue.CustomField.TypeDefinition is ITypeString)
      {
        adapter = new StringCustomField(supportCustomFields, fieldValue);
      }
      else if (fieldValue.CustomField.TypeDefinition is ITypeDateTime)
      {
        adapter = new DateTimeCustomField(supportCustomFields, fieldValue);
      }
      else
      {
        throw new Interfaces.Common.SdkException(Resources.InternalError);
      }

      HookPropertyNotification(adapter);
      return adapter;
    }

    /// <summary>
    /// Converts a field's PropertyChanged into ItemChanged at that field's position. The position
    /// comes from a list snapshot, matching ShortName to Definition.Name with an invariant
    /// case-insensitive comparison, so "ph" finds "PH". If no value matches, no event is raised.
    /// </summary>
    private void OnCustomFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var customField = sender as ICustomField;
      if (customField != null)
      {
        var fieldValues = FieldValueCollectionAdaptee.ToList();
        var fieldValue = fieldValues.FirstOrDefault(
        fv =>
        string.Equals(fv.CustomField.ShortName, customField.Definition.Name,
                      StringComparison.InvariantCultureIgnoreCase)
        );
        if (fieldValue != null)
        {
          int index = fieldValues.IndexOf(fieldValue);
          OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }
      }
    }

    /// <summary>
    /// Mirrors OnCustomFieldPropertyChanged for the changing phase and raises ItemChanging at the
    /// same position lookup.
    /// </summary>
    private void OnCustomFieldPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
      var customField = sender as ICustomField;
      if (customField != null)
      {
        var fieldValues = FieldValueCollectionAdaptee.ToList();
        var fieldValue = fieldValues.FirstOrDefault(
          fv =>
          string.Equals(fv.CustomField.ShortName, customField.Definition.Name,
                        StringComparison.InvariantCultureIgnoreCase)
          );
        if (fieldValue != null)
        {
          int index = fieldValues.IndexOf(fieldValue);
          OnListChanging(new ListChangingEventArgs(ListChangingType.ItemChanging, index));
        }
      }
    }

    #endregion
  }
}
