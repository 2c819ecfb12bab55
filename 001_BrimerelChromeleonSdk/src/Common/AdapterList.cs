namespace Brimerel.Chromeleon.Sdk.Common
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Presents a host collection as a list of SDK adapters. Adaptees that the mapper does not
  /// adapt (null adapter) are skipped, so adapter indexes and adaptee indexes can differ.
  /// </summary>
  internal class AdapterList<TAdaptee, TAdapter, TCollection> : IEnumerable<TAdapter>
    where TAdaptee : class
    where TAdapter : class
    where TCollection : IEnumerable<TAdaptee>
  {
    #region Fields

    private readonly TCollection m_Adaptee;
    private readonly CachingObjectMapper<TAdaptee, TAdapter> m_Mapper;

    #endregion

    #region Constructors

    public AdapterList(TCollection adaptee, CachingObjectMapper<TAdaptee, TAdapter> mapper)
    {
      m_Adaptee = adaptee;
      m_Mapper = mapper;
    }

    #endregion

    #region Properties

    public int Count
    {
      get { return Adapters().Count(); }
    }

    #endregion

    #region Methods

    public bool IsValidIndex(int index)
    {
      return index >= 0 && index < Count;
    }

    public int IndexOf(TAdapter item)
    {
      var index = 0;
      foreach (var adapter in Adapters())
      {
        if (ReferenceEquals(adapter, item))
        {
          return index;
        }
        index++;
      }
      return -1;
    }

    public bool Contains(TAdapter item)
    {
      return IndexOf(item) >= 0;
    }

    public T GetElementAt<T>(int index) where T : class, TAdapter
    {
      return (T)Adapters().ElementAt(index);
    }

    /// <summary>
    /// The index in the host collection of the adapter at <paramref name="index"/>.
    /// </summary>
    public int GetAdapteeIndex(int index)
    {
      var adapteeIndex = 0;
      foreach (var adaptee in m_Adaptee)
      {
        if (m_Mapper.GetAdapter(adaptee) != null && index-- == 0)
        {
          return adapteeIndex;
        }
        adapteeIndex++;
      }
      throw new System.ArgumentOutOfRangeException("index");
    }

    /// <summary>
    /// The host collection index at which an adapter inserted at <paramref name="index"/> goes;
    /// the adapter count appends.
    /// </summary>
    public int GetAdapteeInsertIndex(int index)
    {
      return index == Count ? m_Adaptee.Count() : GetAdapteeIndex(index);
    }

    public IEnumerator<TAdapter> GetEnumerator()
    {
      return Adapters().ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private IEnumerable<TAdapter> Adapters()
    {
      return m_Adaptee.Select(m_Mapper.GetAdapter).Where(adapter => adapter != null);
    }

    #endregion
  }
}
