using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Dionex.Chromeleon.Instruments.Client;
using chromPort = Dionex.Chromeleon.Instruments.Client;
using Dionex.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Instruments.Collections
{
  /// <summary>
  /// The internally implemented <see cref="IAuditTrailMessages"/> adapter class.
  /// </summary>
  /// <seealso cref="Dionex.Chromeleon.Instruments.Client.IInstrumentLogItem" />
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections.IAuditTrailMessages"/>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Common.AdapterItem{T}"/>
  [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Implementation is synchronized, SuppressReason: OSMetric(17)")]
  internal class AuditTrailMessages : AdapterItem<SafeBindingList<IInstrumentLogItem>>, IAuditTrailMessages
  {
    /// <summary>
    /// Snapshot of the adaptee as adapters; every read and every rebuild locks on this list.
    /// </summary>
    private readonly List<IAuditTrailMessage> m_CachedList = new List<IAuditTrailMessage>();

    /// <summary>
    /// Initializes a new instance of the <see cref="AuditTrailMessages"/> class.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    public AuditTrailMessages(SafeBindingList<IInstrumentLogItem> adaptee)
      : base(adaptee)
    {
      // The cache is filled before subscribing, so a change event cannot run UpdateCache on an
      // empty cache during construction.
      FillCachedList();
      SubscribeInternal();
    }


    /// <summary>
    /// The cache is updated before Modified fires, so handlers already see the new contents.
    /// </summary>
    private void OnAdapteeListChanged(object sender, ListChangedEventArgs e)
    {
      UpdateCache();
      // The handler is copied first so an unsubscribe between the null check and the call cannot
      // cause a null call.
      var handler = Modified;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    #region Implementation of IReadOnlyList<out IAuditTrailMessage>

    /// <summary>
    /// Determines the index of a specific item in the list.
    /// </summary>
    /// <param name="item">The object to locate in the list.</param>
    /// <returns>
    /// The index of <paramref name="item"/> if found in the list; otherwise, -1.
    /// </returns>
    public int IndexOf(IAuditTrailMessage item)
    {
      lock (m_CachedList)
      {
        if (item == null)
        {
          throw new ArgumentNullException("item");
        }

        return m_CachedList.IndexOf(item);
      }
    }

    /// <summary>
    /// Determines whether the list contains a specific value.
    /// </summary>
    /// <param name="item">The object to locate in the list.</param>
    /// <returns>
    /// <see langword="true" /> if the <paramref name="item"/> is found in the list; otherwise, <see langword="false" />.
    /// </returns>
    public bool Contains(IAuditTrailMessage item)
    {
      lock (m_CachedList)
      {
        if (item == null)
        {
          throw new ArgumentNullException("item");
        }

        return m_CachedList.Contains(item);
      }
    }

    #endregion

    /// <summary>
    /// Occurs when the list has been modified.
    /// </summary>
    public event EventHandler Modified;

    #region Implementation of IReadOnlyList<out IAuditTrailMessages>

    /// <summary>
    /// Gets the number of elements contained in the list.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Implementing IReadOnlyList<> interface.")]
    public int Count
    {
      get
      {
        lock (m_CachedList)
        {
          return m_CachedList.Count;
        }
      }
    }

    /// <summary>
    /// Gets the audit element at the specified index.
    /// </summary>
    public IAuditTrailMessage this[int index]
    {
      get
      {
        lock (m_CachedList)
        {
          return m_CachedList[index];
        }
      }
    }

    #endregion

    #region Implementation of IEnumerable

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    public IEnumerator<IAuditTrailMessage> GetEnumerator()
    {
      lock (m_CachedList)
      {
        // The enumerator runs over a copy taken under the lock, so a later UpdateCache does not
        // affect it.
        return new List<IAuditTrailMessage>(m_CachedList).GetEnumerator();
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      lock (m_CachedList)
      {
        return new List<IAuditTrailMessage>(m_CachedList).GetEnumerator();
      }
    }

    #endregion

    private void SubscribeInternal()
    {
      // The subscription is made with no synchronization context, then the previous one is
      // restored even if subscribing throws.
      var oldSyncContext = SynchronizationContext.Current;
      try
      {
        SynchronizationContext.SetSynchronizationContext(null);
        Adaptee.ListChanged += OnAdapteeListChanged;
      }
      finally
      {
        SynchronizationContext.SetSynchronizationContext(oldSyncContext);
      }
    }

    private void UpdateCache()
    {
      lock (m_CachedList)
      {
        // Works on a copy of the adaptee so the source list can change while the cache is rebuilt.
        var copiedList = Adaptee.SafeToList(true);
        var index = 0;

        foreach (var item in copiedList)
        {
          if (index >= m_CachedList.Count)
          {
            m_CachedList.Add(new AuditTrailMessage(item));
          }
          else
          {
            var adapter = m_CachedList[index] as AuditTrailMessage;
            if (adapter == null)
            {
              throw new SdkException(Resources.InternalError);
            }

            // On an Id mismatch a new adapter is inserted at this index and the old one moves down
            // one place; entries left past the end are removed below.
            if (adapter.Id != item.Id)
            {
              m_CachedList.Insert(index, new AuditTrailMessage(item));
            }
          }

          index++;
        }

        // Trims entries past the new item count, e.g. 5 cached and 3 copied leaves indexes 3 and 4
        // removed.
        while (m_CachedList.Count > index)
        {
          m_CachedList.RemoveAt(index);
        }
      }
    }

    private void FillCachedList()
    {
      lock (m_CachedList)
      {
        var copiedList = Adaptee.SafeToList(true);
        foreach (var item in copiedList)
        {
          m_CachedList.Add(new AuditTrailMessage(item));
        }
      }
    }


  }
}
