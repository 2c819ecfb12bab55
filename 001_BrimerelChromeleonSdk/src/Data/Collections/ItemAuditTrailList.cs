using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
  [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1124:DoNotUseRegions")]
  
  /// <summary>
  /// Item audit trail list implementation.
  /// </summary>
  internal class ItemAuditTrailList : AdapterItem<ReadOnlyCollection<Dionex.Chromeleon.Data.IItemAuditTrailEntry>>,
                                      Interfaces.Common.Collections.IReadOnlyList<IItemAuditTrailEntry>
  {
    /// <summary>
    /// Keyed by entry Number, so repeated reads of one entry return the same wrapper instance.
    /// </summary>
    private readonly ItemCache<int, IItemAuditTrailEntry> m_Cache = new ItemCache<int, IItemAuditTrailEntry>();

    public ItemAuditTrailList(ReadOnlyCollection<Dionex.Chromeleon.Data.IItemAuditTrailEntry> adaptee)
      : base(adaptee)
    {
    }

    #region IReadOnlyList Members

    /// <summary>
    /// Gets the index of an item in this list.
    /// <para>
    /// This O(N) method searches the list by trying to get the internal wrapper for each item, then using the
    /// IndexOf method on the underlying list until it finds a matching wrapper.
    /// </para>
    /// </summary>
    /// <param name="item">The item to find.</param>
    /// <exception cref="ArgumentNullException">The item argument is null.</exception>
    /// <returns>The index in the list of the item, or -1 if not found.</returns>
    /// <qualification exception="ArgumentNullException" />
        public int IndexOf(IItemAuditTrailEntry item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }

          // Only ItemAuditTrailEntry wrappers can be found. Any other implementation yields null
          // here and therefore -1.
          var adapteeWrapper = GetAdaptee(item);

      // The search compares adaptee objects in the underlying list, not wrapper instances.
      return adapteeWrapper == null ? -1 : Adaptee.IndexOf(adapteeWrapper);
    }

    /// <summary>
    /// Determines if this list contains a given item
    /// </summary>
    /// <param name="item">The item to find.</param>
    /// <exception cref="ArgumentNullException">The item argument is null.</exception>
    /// <returns>
    /// True if the item exists in the list.  False if not.
    /// </returns>
    /// <qualification exception="ArgumentNullException" />
    public bool Contains(IItemAuditTrailEntry item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }

      var adapteeWrapper = GetAdaptee(item);
      // Like IndexOf, a foreign implementation of the interface is never reported as contained.
      return adapteeWrapper != null && Adaptee.Contains(adapteeWrapper);
    }

    /// <summary>
    /// Gets an audit trail entry by index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <exception cref="ArgumentOutOfRangeException">Index is out of range of the list.</exception>
    /// <returns>An item.</returns>
    public IItemAuditTrailEntry this[int index]
    {
      get
      {
        // Range checking is left to the adaptee collection, which throws
        // ArgumentOutOfRangeException.
        return GetAdapter(Adaptee[index]);
      }
    }

    /// <summary>
    /// Gets the number of items in this collection.
    /// </summary>
    public int Count
    {
      get { return Adaptee.Count; }
    }

    #endregion

    #region IEnumerable<IItemAuditTrailEntry> Members

    /// <summary>
    /// Gets an enumerator.
    /// </summary>
    /// <returns>An enumerator.</returns>
    public IEnumerator<IItemAuditTrailEntry> GetEnumerator()
    {
      // Wrappers are created lazily as enumeration reaches each entry, so a partial enumeration
      // caches only the entries visited.
      foreach (var entry in Adaptee)
      {
        var value = GetAdapter(entry); 
                yield return value;
      }
    }
    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

        /// <summary>
        /// Gets the wrapped item from the adapter given.
        /// </summary>
        /// <param name="entry">A non-null adapter instance.</param>
        /// <returns>The adaptee object from this instance or null if invalid.</returns>
        private static Dionex.Chromeleon.Data.IItemAuditTrailEntry GetAdaptee(IItemAuditTrailEntry entry)
        {
            // Returns null for any implementation that is not this assembly's wrapper.
            var adapter = entry as ItemAuditTrailEntry;
            return adapter != null ? adapter.Adaptee : null;
        }

        /// <summary>
        /// Converts or retrieves an adapter instance for the given ChromeleonAPI Item.
        /// </summary>
        /// <param name="entry">The API item.</param>
        /// <returns>A valid adapter.</returns>
        private IItemAuditTrailEntry GetAdapter(Dionex.Chromeleon.Data.IItemAuditTrailEntry entry)
        {
            IItemAuditTrailEntry value;
            // Two entries with the same Number share whichever wrapper was cached first. For
            // example, if an entry with Number 7 is already cached, a different entry with Number
            // 7 gets that earlier wrapper.
            if (!m_Cache.TryGetCachedItem(entry.Number, out value))
            {
                value = new ItemAuditTrailEntry(entry);
                m_Cache.AddItemToCache(entry.Number, value);
            }
            return value;
        }
  }
}
