/*
 * Wraps one instrument queue entry and lets callers change its start time or its equilibrate flag,
 * either blocking or as a task. Each change runs inside PerformQueueOperation, which suspends the
 * entry's server updates under m_ItemSync, checks that the run state allows edits, and starts a
 * background task. That task subscribes to the owning queue's ListSynchronize event, pushes an
 * edited copy of the entry to the instrument at the entry's index, resumes updates, and then waits
 * until a synchronize shows the new value, the entry vanishes, or the token is cancelled. The
 * blocking methods wait a fixed timeout, then cancel and wait again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dionex.Chromeleon.Instruments.Client;
using Dionex.Common.Utilities;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Instruments.Queue
{
  /// <summary>
  /// Encapsulates a queue item
  /// </summary>
  internal class SequenceQueueItem : AdapterItem<ISequenceQueueUiItem>, ISequenceQueueItem
  {
    /// <summary>
    /// Guards m_Suspended together with the adaptee's suspend and resume calls, so the flag and the
    /// server update state change as one step.
    /// </summary>
    private readonly object m_ItemSync = new object();

    /// <summary>
    /// the logger
    /// </summary>
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SequenceQueueItem));

    /// <summary>
    /// The owning queue, which supplies the instrument, the ListSynchronize event and the list that
    /// is searched by sequence URI to see whether an edit has landed.
    /// </summary>
    private readonly SequenceQueue m_Collection;

    /// <summary>
    /// True between SuspendUpdates and ResumeUpdate, so a second resume does not call
    /// ResumeServerUpdates again.
    /// </summary>
    private bool m_Suspended;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="adaptee">The queue item to adapt</param>
    /// <param name="collection">The queue this item belongs to</param>
    public SequenceQueueItem(ISequenceQueueUiItem adaptee, SequenceQueue collection)
      : base(adaptee)
    {
      m_Collection = collection;
    }

    protected Dionex.Chromeleon.Instruments.Client.IInstrument Instrument { get { return m_Collection.Instrument; } }

    /// <summary>
    /// Runs while PerformQueueOperation already holds m_ItemSync; lock is re-entrant for the same
    /// thread, so the nested lock does not block.
    /// </summary>
    private void SuspendUpdates()
    {
      lock (m_ItemSync)
      {
        Adaptee.SuspendServerUpdates();
        m_Suspended = true;
      }
    }

    /// <summary>
    /// Resumes only if currently suspended, so the call from PerformQueueOperation's finally and
    /// the one inside the background task together resume at most once per suspend.
    /// </summary>
    private void ResumeUpdate()
    {
      lock (m_ItemSync)
      {
        if (m_Suspended)
        {
          Adaptee.ResumeServerUpdates();
          m_Suspended = false;
        }
      }
    }

    /// <summary>
    /// Exceptions of the client InstrumentException type are logged and rethrown as the SDK
    /// InstrumentException, and updates are resumed in every case, including when the action
    /// throws.
    /// </summary>
    private void PerformQueueOperation(Action action)
    {
      lock (m_ItemSync)
      {
        try
        {
          SuspendUpdates();
          action();
        }
        catch (Dionex.Chromeleon.Instruments.Client.InstrumentException ex)
        {
          s_Logger.Error(ex.Message, ex);
          throw new Interfaces.Instruments.InstrumentException(ex.Message, ex);
        }
        finally
        {
          ResumeUpdate();
        }
      }
    }

    /// <summary>
    /// Returns the started task; if the run state rejects the edit, the exception is raised
    /// synchronously from this call and no task is created.
    /// </summary>
    private Task SetStartTimeAsync(DateTimeOffset? dateTime, CancellationToken token)
    {
      Task startTimeTask = null;

      PerformQueueOperation(() =>
      {
        // Edits are allowed only in these four states; a running or finished entry, for example,
        // goes to the else branch.
        if (RunState == SequenceQueueItemState.Pending ||
            RunState == SequenceQueueItemState.Cancelled ||
            RunState == SequenceQueueItemState.Failed ||
            RunState == SequenceQueueItemState.WaitingForStart)
        {
          // Passing the token to StartNew means a token cancelled before the task starts leaves
          // the task cancelled without running the body.
          startTimeTask = Task.Factory.StartNew(() =>
          {
            try
            {
              // Signalled when the change is confirmed, when the entry is gone, or right after the
              // update if the value already matches; the wait below ends on it.
              var resetEvent = new ManualResetEvent(false);
              Exception handlerException = null;
              var handlerSync = new object();
              EventHandler eventHandler =
                (sender, args) =>
                {
                  lock (handlerSync)
                  {
                    // Once the event is set, later synchronizes are ignored, so handlerException
                    // is not overwritten after the outcome is decided.
                    if (resetEvent.WaitOne(0))
                    {
                      return;
                    }

                    // check if the item goes away
                    var items = m_Collection.ToList();
                    var matchedQueueItem =
                      items.FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, SequenceUri));

                    if (matchedQueueItem != null)
                    {
                      // Nullable DateTimeOffset equality compares the instant, so 10:00+02:00
                      // matches 08:00+00:00, and two nulls match.
                      if (matchedQueueItem.StartTime.Equals(dateTime))
                      {
                        resetEvent.Set();
                      }
                    }
                    else
                    {
                      // The entry no longer being in the queue ends the wait with an error instead
                      // of waiting for a value that will never appear.
                      handlerException =
                        new Interfaces.Instruments.InstrumentException(
                          Resources.UpdateQueueItemFailedTimeout);
                      resetEvent.Set();
                    }
                  }
                };

              try
              {
                // Subscribing before the update ensures a synchronize that arrives during the
                // update is not missed.
                m_Collection.ListSynchronize += eventHandler;

                var item = m_Collection.FirstOrDefault(qi => UriHelper.IsUriMatch(qi.SequenceUri, SequenceUri)) as
                  AdapterItem<ISequenceQueueUiItem>;
                if (item == null)
                {
                  throw new Interfaces.Instruments.InstrumentException(
                    Resources.UpdateQueueItemFailedNotAvailable);
                }

                // The instrument's index of the matched entry's underlying item selects which
                // queue slot the update replaces.
                var qidx = Instrument.QueueItems.IndexOf(item.Adaptee);

                Instrument.UpdateQueueItem(qidx, Adaptee.Synthesize(dateTime));
                ResumeUpdate();

                // since the operation is synchronous
                // the start time may have been set already
                if (dateTime == StartTime)
                {
                  // our work is done
                  resetEvent.Set();
                }

                // WaitAny returns 0 when the reset event fires and 1 when the token is cancelled;
                // a default token never cancels, so the async overloads wait for the reset event
                // alone.
                var result = WaitHandle.WaitAny(new[] { resetEvent, token.WaitHandle });
                switch (result)
                {
                  case 0:
                    if (handlerException == null)
                    {
                      s_Logger.Info("Start time applied");
                    }
                    else
                    {
                      throw handlerException;
                    }
                    break;
                  case 1:
                    s_Logger.Warn("Assigning start time cancelled");
                    // Throws OperationCanceledException for this token, which leaves the task in
                    // the Canceled state.
                    token.ThrowIfCancellationRequested();
                    break;
                }
              }
              finally
              {
                // Always unsubscribes, so the handler stops reacting once the task ends, whatever
                // the outcome.
                m_Collection.ListSynchronize -= eventHandler;
              }
            }
            catch (Exception e)
            {
              s_Logger.Error("Failed to apply the start time", e);
              throw;
            }
          }, token);
        }
        else
        {
          throw new Interfaces.Instruments.InstrumentException(Resources.UpdateQueueItemFailedItemState);
        }
      });
      return startTimeTask;
    }

    /// <summary>
    /// Same flow as SetStartTimeAsync, but compares the Equilibrate flag and reports a missing
    /// entry with the not-available message.
    /// </summary>
    private Task SetEquilibrateAsync(bool equilibrate, CancellationToken token)
    {
      Task equilibrateTask = null;

      PerformQueueOperation(() =>
      {
        if (RunState == SequenceQueueItemState.Pending ||
            RunState == SequenceQueueItemState.Cancelled ||
            RunState == SequenceQueueItemState.Failed ||
            RunState == SequenceQueueItemState.WaitingForStart)
        {
          equilibrateTask = Task.Factory.StartNew(() =>
          {
            try
            {
              var resetEvent = new ManualResetEvent(false);
              var handlerSync = new object();
              Exception handlerException = null;
              EventHandler eventHandler =
                (sender, args) =>
                {
                  lock (handlerSync)
                  {
                    if (resetEvent.WaitOne(0))
                    {
                      return;
                    }

                    var matchedItem =
                      m_Collection.FirstOrDefault(item =>
                          UriHelper.IsUriMatch(item.SequenceUri, SequenceUri));

                    if (matchedItem != null)
                    {
                      if (matchedItem.Equilibrate == equilibrate)
                      {
                        resetEvent.Set();
                      }
                    }
                    else
                    {
                      handlerException =
                        new Interfaces.Instruments.InstrumentException(
                          Resources.UpdateQueueItemFailedNotAvailable);
                      resetEvent.Set();
                    }
                  }
                };

              try
              {
                m_Collection.ListSynchronize += eventHandler;

                var item = m_Collection.FirstOrDefault(qi => UriHelper.IsUriMatch(qi.SequenceUri, SequenceUri)) as
                  AdapterItem<ISequenceQueueUiItem>;
                if (item == null)
                {
                  throw new Interfaces.Instruments.InstrumentException(
                    Resources.UpdateQueueItemFailedNotAvailable);
                }

                var qidx = Instrument.QueueItems.IndexOf(item.Adaptee);

                Instrument.UpdateQueueItem(qidx, Adaptee.Synthesize(equilibrate));
                ResumeUpdate();

                // since the operation is synchronous
                // the equilibrate state may have been set already
                if (equilibrate == Equilibrate)
                {
                  // our work is done
                  resetEvent.Set();
                }

                var result = WaitHandle.WaitAny(new[] { resetEvent, token.WaitHandle });
                switch (result)
                {
                  case 0:
                    if (handlerException == null)
                    {
                      s_Logger.Info("Equilibrate state applied");
                    }
                    else
                    {
                      throw handlerException;
                    }
                    break;
                  case 1:
                    s_Logger.Warn("Assigning equilibrate state cancelled");
                    token.ThrowIfCancellationRequested();
                    break;
                }
              }
              finally
              {
                m_Collection.ListSynchronize -= eventHandler;
              }
            }
            catch (Exception e)
            {
              s_Logger.Error("Failed to equilibrate", e);
              throw;
            }
          }, token);
        }
        else
        {
          throw new Interfaces.Instruments.InstrumentException(Resources.UpdateQueueItemFailedItemState);
        }
      });

      return equilibrateTask;
    }

    #region ISequenceQueueItem implementation
    public Uri DownloadUri => Adaptee.DownloadUri;

    public bool Equilibrate => Adaptee.Equilibrate;

    public bool IsRunning => Adaptee.IsRunning;

    public SequenceQueueItemState RunState => Adaptee.RunState.GetSdkWrapper();

    public Uri SequenceUri => Adaptee.SequenceUri;

    public DateTimeOffset? StartTime => Adaptee.StartTime;

    public void SetStartTime(DateTimeOffset? time)
    {
      var source = new CancellationTokenSource();
      var task = SetStartTimeAsync(time, source.Token);
      // After the timeout the token is cancelled; task.Wait then blocks until the task ends and
      // rethrows any fault or cancellation as an AggregateException.
      if (!task.Wait(TimeSpan.FromSeconds(QueueControl.QueueOperationTimeoutSeconds)))
      {
        // try cancel it in case it hangs forever, or wait until it completes or throws exception
        source.Cancel();
        task.Wait();
      }
    }

    public Task SetStartTimeAsync(DateTimeOffset? time)
    {
      // No timeout here: the task ends only on confirmation, a vanished entry or an error.
      return SetStartTimeAsync(time, new CancellationToken());
    }

    public void SetEquilibrate(bool equilibrate)
    {
      var source = new CancellationTokenSource();
      var task = SetEquilibrateAsync(equilibrate, source.Token);
      if (!task.Wait(TimeSpan.FromSeconds(QueueControl.QueueOperationTimeoutSeconds)))
      {
        source.Cancel();
        task.Wait();
      }
    }

    public Task SetEquilibrateAsync(bool equilibrate)
    {
      return SetEquilibrateAsync(equilibrate, new CancellationToken());
    }
    #endregion
  }
}
