/*
 * Keeps values by key in a dictionary, and every read and write of it takes the same private lock.
 * Lookups, adds, removes and get-or-create each run whole under that lock.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Thread-safe cache of adapters by key, so one host object keeps one adapter.
  /// </summary>
  internal class ItemCache<TKey, TValue>
  {
    #region Fields

    private readonly Dictionary<TKey, TValue> m_Items;
    private readonly object m_Sync = new object();

    #endregion

    #region Constructors

    public ItemCache()
    {
      m_Items = new Dictionary<TKey, TValue>();
    }

    public ItemCache(IEqualityComparer<TKey> comparer)
    {
      m_Items = new Dictionary<TKey, TValue>(comparer);
    }

    #endregion

    #region Methods

    public bool TryGetCachedItem(TKey key, out TValue value)
    {
      lock (m_Sync)
      {
        return m_Items.TryGetValue(key, out value);
      }
    }

    public bool ContainsCachedItem(TKey key)
    {
      lock (m_Sync)
      {
        return m_Items.ContainsKey(key);
      }
    }

    public void AddItemToCache(TKey key, TValue value)
    {
      lock (m_Sync)
      {
        // Dictionary.Add throws ArgumentException when the key is already there, unlike
        // GetOrCreateItem, which checks first.
        m_Items.Add(key, value);
      }
    }

    public bool RemoveCachedItem(TKey key)
    {
      lock (m_Sync)
      {
        // False when the key was not cached.
        return m_Items.Remove(key);
      }
    }

    /// <summary>
    /// Returns the cached item, or creates, caches and returns it.
    /// </summary>
    public TValue GetOrCreateItem(TKey key, Func<TValue> create)
    {
      lock (m_Sync)
      {
        TValue value;
        if (!m_Items.TryGetValue(key, out value))
        {
          // create runs while the lock is held, so it is called at most once per missing key and
          // other threads wait for it; if it throws, nothing is cached and the exception reaches
          // the caller.
          value = create();
          m_Items.Add(key, value);
        }
        return value;
      }
    }

    #endregion
  }
}
