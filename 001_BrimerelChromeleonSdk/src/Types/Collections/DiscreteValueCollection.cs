/*
 * Exposes a Chromeleon discrete value collection as an enumerable of SDK discrete value adapters.
 * The adapter list is built lazily on first enumeration by wrapping each adaptee item. It is then
 * kept in step with the adaptee through the adaptee's change event: added items are wrapped and
 * appended, and removed items are found by their wrapped adaptee and dropped. The parameterless
 * constructor creates its own empty Chromeleon collection as the adaptee.
 */
namespace Brimerel.Chromeleon.Sdk.Types.Collections {
  using System.Linq;
  using System.Collections;
  using System.Collections.Generic;
  using Interfaces.Types;
  using Dionex.Chromeleon.Common.DataTypes;
  using Brimerel.Chromeleon.Sdk.Common;

  internal class DiscreteValueCollection<T> : AdapterItem<IDiscreteValueCollection<T>>, IEnumerable<Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T>> {
    /// <summary>
    /// Stays null until CachedList is first read; once built, the change handler edits it in place.
    /// </summary>
    private List<Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T>> m_CachedList;

    public DiscreteValueCollection(IDiscreteValueCollection<T> adaptee)
      : base(adaptee) {
      adaptee.DiscreteValueCollectionChanged += OnAdapteeDiscreteValueCollectionChanged;
    }

    public DiscreteValueCollection() {
      var adaptee = new global::Dionex.Chromeleon.Common.DataTypes.DiscreteValueCollection<T>();
      Adaptee = adaptee;
    }

    private void OnAdapteeDiscreteValueCollectionChanged(object sender, DiscreteValueChangedArgs<T> e) {
      switch (e.ChangeType) {
        case DiscreteValueCollectionChangedType.ItemAdded: //add
        {
          var item = CreateItemAdapter(e.DiscreteValue);
          // When the cache has not been built yet, nothing is added here, because a later build
          // enumerates the adaptee and wraps the new item then.
          m_CachedList?.Add(item);
          break;
        }
        case DiscreteValueCollectionChangedType.ItemRemoved: //remove
        {
          // Matches by reference against each adapter's wrapped adaptee, and reading CachedList
          // here builds the cache if it does not exist yet. Adapters that are not SDK
          // DiscreteValue instances map to null.
          var itemToRemove = CachedList.FirstOrDefault(adaptor => GetItemAdaptee(adaptor) == e.DiscreteValue);
          if (itemToRemove != null) {
            CachedList.Remove(itemToRemove);
          }
          break;
        }
        // Other change types leave the cache as it is.
        default:
          break;
      }
    }

    private static global::Dionex.Chromeleon.Common.DataTypes.IDiscreteValue<T> GetItemAdaptee(Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T> adapter) {
      if (adapter is global::Brimerel.Chromeleon.Sdk.Types.DiscreteValue<T> val) {
        return val.Adaptee;
      }

      return null;
    }

    private static Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T> CreateItemAdapter(global::Dionex.Chromeleon.Common.DataTypes.IDiscreteValue<T> adaptee) {
      return new global::Brimerel.Chromeleon.Sdk.Types.DiscreteValue<T>(adaptee);
    }

    private IList<Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T>> CachedList {
      get {
        if (m_CachedList == null) {
          m_CachedList = new List<Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T>>();

          // Wraps the adaptee items in the adaptee's order at build time, so enumeration follows
          // that order.
          foreach (var adaptee in Adaptee) {
            var item = CreateItemAdapter(adaptee);
            m_CachedList.Add(item);
          }
        }

        return m_CachedList;
      }
    }

    #region IEnumerable<IDiscreteValue<T>> Members

    /// <summary>
    /// Both enumerators walk the cached List, so a change event that edits it during iteration
    /// makes the enumerator throw on its next step.
    /// </summary>
    public IEnumerator<Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T>> GetEnumerator() {
      return CachedList.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return CachedList.GetEnumerator();
    }

    #endregion
  }
}
