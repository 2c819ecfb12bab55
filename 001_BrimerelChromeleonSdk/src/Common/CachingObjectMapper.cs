namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// Maps adaptees to adapters, creating each adapter once and returning the same one afterwards.
  /// Adaptees are compared by reference.
  /// </summary>
  internal class CachingObjectMapper<TAdaptee, TAdapter> : IObjectMapper<TAdaptee, TAdapter>
    where TAdaptee : class
    where TAdapter : class
  {
    #region Fields

    private readonly Func<TAdaptee, TAdapter> m_CreateAdapter;
    private readonly Dictionary<TAdaptee, TAdapter> m_Adapters = new Dictionary<TAdaptee, TAdapter>(new ReferenceComparer<TAdaptee>());
    private readonly Dictionary<TAdapter, TAdaptee> m_Adaptees = new Dictionary<TAdapter, TAdaptee>(new ReferenceComparer<TAdapter>());
    private readonly object m_Sync = new object();

    #endregion

    #region Constructors

    public CachingObjectMapper(Func<TAdaptee, TAdapter> createAdapter)
    {
      if (createAdapter == null)
      {
        throw new ArgumentNullException("createAdapter");
      }
      m_CreateAdapter = createAdapter;
    }

    #endregion

    #region Methods

    public TAdapter GetAdapter(TAdaptee adaptee)
    {
      if (adaptee == null)
      {
        return null;
      }
      lock (m_Sync)
      {
        TAdapter adapter;
        if (!m_Adapters.TryGetValue(adaptee, out adapter))
        {
          adapter = m_CreateAdapter(adaptee);
          m_Adapters.Add(adaptee, adapter);
          m_Adaptees[adapter] = adaptee;
        }
        return adapter;
      }
    }

    /// <summary>
    /// The adapter of an adaptee, as the adapter type that the caller knows it to be.
    /// </summary>
    public T GetAdapter<T>(TAdaptee adaptee) where T : class, TAdapter
    {
      return (T)GetAdapter(adaptee);
    }

    /// <summary>
    /// Null for an adapter that this mapper did not create.
    /// </summary>
    public TAdaptee GetAdaptee(TAdapter adapter)
    {
      if (adapter == null)
      {
        return null;
      }
      lock (m_Sync)
      {
        TAdaptee adaptee;
        return m_Adaptees.TryGetValue(adapter, out adaptee) ? adaptee : null;
      }
    }

    /// <summary>
    /// Forgets the adapter of an adaptee that left its list.
    /// </summary>
    public void RemoveItem(TAdaptee adaptee)
    {
      lock (m_Sync)
      {
        TAdapter adapter;
        if (adaptee != null && m_Adapters.TryGetValue(adaptee, out adapter))
        {
          m_Adapters.Remove(adaptee);
          m_Adaptees.Remove(adapter);
        }
      }
    }

    #endregion

    private class ReferenceComparer<T> : IEqualityComparer<T>
    {
      public bool Equals(T x, T y) { return ReferenceEquals(x, y); }

      public int GetHashCode(T obj) { return RuntimeHelpers.GetHashCode(obj); }
    }
  }
}
