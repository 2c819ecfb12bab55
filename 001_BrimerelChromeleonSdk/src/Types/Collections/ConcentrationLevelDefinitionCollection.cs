/*
 * Wraps a Chromeleon concentration level collection and exposes its entries as
 * IConcentrationLevelDefinition adapters that are looked up by short name. Adapters are created
 * when first requested and then cached by name. Add and Remove raise ListChanging before the
 * underlying change and ListChanged after it, and both events carry the item's position. Count and
 * Contains read the underlying collection directly. The cache changes only through this class's
 * own methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Data.Collections;

using System.ComponentModel;

using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Types;

using ICustomField = Dionex.Chromeleon.Data.ICustomField;
using IConcentrationLevelCollection = Dionex.Chromeleon.Data.IConcentrationLevelCollection;

namespace Brimerel.Chromeleon.Sdk.Types.Collections
{
  internal class ConcentrationLevelDefinitionCollection : 
    IConcentrationLevelDefinitionCollection, 
    IListNotifications
  {
    #region Private Variables

    /// <summary>
    /// Adapters are keyed by the name passed to the indexer or Remove, and by the adapter's Name in
    /// Add. Once an adapter is cached, repeated lookups return the same instance.
    /// </summary>
    private readonly Dictionary<String, IConcentrationLevelDefinition> m_CachedAdapters =
      new Dictionary<String, IConcentrationLevelDefinition>();

    #endregion

    #region Constructor

    public ConcentrationLevelDefinitionCollection(IConcentrationLevelCollection concLevelDefCollectionAdaptee)
    {
      ConcLevelDefCollectionAdaptee = concLevelDefCollectionAdaptee;
    }

    #endregion

    #region Protected Properties

    protected IDictionary<string, IConcentrationLevelDefinition> CachedAdapters
    {
      get { return m_CachedAdapters; }
    }

    protected IConcentrationLevelCollection ConcLevelDefCollectionAdaptee { get; set; }

    #endregion

    #region Protected Methods
    protected virtual void OnListChanged(ListChangedEventArgs e)
    {
      EventHandler<ListChangedEventArgs> handler = ListChanged;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnListChanging(ListChangingEventArgs e)
    {
      EventHandler<ListChangingEventArgs> handler = ListChanging;
      if (handler != null)
        handler(this, e);
    }

    protected static IConcentrationLevelDefinition GetAdapter(ICustomField field)
    {
      return new ConcentrationLevelDefinition(field);
    }
    #endregion

    #region IConcentrationLevelCollection Members

    public IConcentrationLevelDefinition Add()
    {
      // The event index is the count before the add, so with three levels present the new item is
      // announced at index 3.
      int index = ConcLevelDefCollectionAdaptee.Count;

      OnListChanging(new ListChangingEventArgs(ListChangingType.ItemAdding, index));
      // The adaptee generates the name, and the same value is passed for both arguments of its
      // Add.
      String uniqueName = ConcLevelDefCollectionAdaptee.CreateConcentrationLevelName();
      var field = ConcLevelDefCollectionAdaptee.Add(uniqueName, uniqueName);
      var customField = new ConcentrationLevelDefinition(field);
      // Dictionary.Add throws if an adapter with this Name is already cached. By this point
      // ListChanging has been raised and the field has been added.
      CachedAdapters.Add(customField.Name, customField);
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));

      return customField;
    }

    public Boolean Contains(String name)
    {
      // String.Equals is ordinal and case-sensitive, so "Level1" does not match "level1".
      var customField = ConcLevelDefCollectionAdaptee.FirstOrDefault(cl => String.Equals(cl.ShortName, name));
      return (customField != null);
    }

    public Int32 Count
    {
      get { return ConcLevelDefCollectionAdaptee.Count; }
    }

    public Boolean Remove(String name)
    {
      var customField = ConcLevelDefCollectionAdaptee.FirstOrDefault(cf => String.Equals(cf.ShortName, name));
      if (customField != null)
      {
        // The list is copied so IndexOf can find the item, and the index is taken before removal
        // so the events report where the item was.
        int index = ConcLevelDefCollectionAdaptee.ToList().IndexOf(customField);
        OnListChanging(new ListChangingEventArgs(ListChangingType.ItemDeleting, index));
        // Lookup is by ShortName but removal goes by MappingName. ListChanged and cache eviction
        // happen only when the adaptee reports success.
        Boolean success = ConcLevelDefCollectionAdaptee.Remove(customField.MappingName);
        if (success)
        {
          CachedAdapters.Remove(name);
          OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }
        return success;
      }
      return false;
    }

    public IConcentrationLevelDefinition this[String name]
    {
      get 
      {
        // An unknown name throws ArgumentException with the literal message "name".
        if (!Contains(name))
        {
          throw new ArgumentException("name");
        }

        IConcentrationLevelDefinition item = null;
        var customField = ConcLevelDefCollectionAdaptee.FirstOrDefault(cf => String.Equals(cf.ShortName, name));
        if (customField != null) 
        {
          // A cache hit returns the existing adapter. Otherwise a new one is built from the
          // element cast to the data layer's ICustomField and then stored.
          if(!CachedAdapters.TryGetValue(name, out item))
          {
            item = GetAdapter(customField as ICustomField);
            if (item != null)
            {
              m_CachedAdapters.Add(name, item);
            }
          }
        }
        else
        {
          m_CachedAdapters.Remove(name);
        }
        return item;
      }
    }

    #endregion

    #region IListNotifications Members

    public event EventHandler<ListChangedEventArgs> ListChanged;

    public event EventHandler<ListChangingEventArgs> ListChanging;

    #endregion
  }
}
