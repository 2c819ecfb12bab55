/*
 * Mirrors a host binding list as a list of SDK wrappers. The constructor fills the wrappers once
 * and then listens to the host list's ListChanged. Each change snapshots the host list, asks the
 * subclass whether it matters, rebuilds through Reset under the lock, and then raises
 * CollectionModified.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using Dionex.Common.Utilities;
  using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;

  /// <summary>
  /// Keeps a list of SDK wrappers in step with a host binding list: after each change of the host
  /// list that the subclass finds relevant it rebuilds the wrappers, then raises CollectionModified.
  /// </summary>
  internal abstract class NotifyCollection<TAdaptee, TAdapter> : AdapterItem<SafeBindingList<TAdaptee>>, INotifyCollection<TAdapter>
  {
    #region Fields

    private readonly SafeBindingList<TAdapter> m_AdapterList = new SafeBindingList<TAdapter>();

    #endregion

    #region Constructors

    protected NotifyCollection(SafeBindingList<TAdaptee> adaptee)
      : base(adaptee)
    {
      // Reset runs from this base constructor, before the subclass constructor body, so it must
      // not rely on fields that body sets.
      Reset(adaptee.SafeToList(true));
      // Subscribing after the first Reset means the initial fill never raises CollectionModified.
      adaptee.ListChanged += OnAdapteeListChanged;
    }

    #endregion

    #region Properties

    protected object ThisLock
    {
      // The adapter list doubles as the lock, so subclasses and this class serialize on one
      // object.
      get { return m_AdapterList; }
    }

    protected SafeBindingList<TAdapter> AdapterList
    {
      get { return m_AdapterList; }
    }

    #endregion

    #region Events

    public event EventHandler CollectionModified;

    #endregion

    #region Abstract Members

    protected abstract bool UpdateRequired(IList<TAdaptee> adapteeList);

    protected abstract void Reset(IList<TAdaptee> adapteeList);

    protected abstract TAdapter GetSdkWrapper(TAdaptee adaptee);

    #endregion

    #region IEnumerable

    public IEnumerator<TAdapter> GetEnumerator()
    {
      lock (ThisLock)
      {
        // Enumerates a copy taken under the lock, so a later Reset does not disturb a running
        // foreach.
        return m_AdapterList.SafeToList().GetEnumerator();
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

    #region Private Methods

    private void OnAdapteeListChanged(object sender, ListChangedEventArgs e)
    {
      // The host list is copied before the lock is taken.
      var adapteeList = Adaptee.SafeToList(true);
      lock (ThisLock)
      {
        if (!UpdateRequired(adapteeList))
        {
          return;
        }
        Reset(adapteeList);
      }
      // The event is raised outside the lock, and only when Reset ran; the local copy keeps a
      // concurrent unsubscribe from nulling it between check and call.
      var handler = CollectionModified;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    #endregion
  }
}
