using Dionex.Common.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using QueueControlPropertyNames = Dionex.Chromeleon.Instruments.Client.QueueControlPropertyNames;

namespace Brimerel.Chromeleon.Sdk.Instruments.Queue
{
    /// <summary>
    /// Adapter over the client queue control. Each mutating operation calls the adaptee, then
    /// blocks a task until the queue or a property shows the requested result, or until the token
    /// is cancelled. The synchronous wrappers cancel that token when their timeout runs out.
    /// </summary>
    internal class QueueControl : AdapterItem<Dionex.Chromeleon.Instruments.Client.IQueueControl>, IQueueControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Timeout for the blocking wrappers, in seconds: 8000 seconds is 2 hours, 13 minutes and
        /// 20 seconds before the pending wait is cancelled.
        /// </summary>
        internal const int QueueOperationTimeoutSeconds = 8000;
        internal const int PollIntervallSeconds = 1;

        /// <summary>
        /// Raised only for the EmergencyMethod and CompletionOperation property names. The
        /// Set...Async waits listen here, and their wait handles are set before PropertyChanged
        /// reaches outside subscribers.
        /// </summary>
        private event EventHandler<PropertyChangedEventArgs> PropertySynchronization;
        private SequenceQueue m_QueueItems;

        /// <summary>
        /// Instance of the associated logger
        /// </summary>
        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(QueueControl));

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueControl"/> class.
        /// </summary>
        /// <param name="adaptee">The adaptee - QueueControl.</param>
        /// <param name="instrument">The instrument.</param>
        public QueueControl(Dionex.Chromeleon.Instruments.Client.IQueueControl adaptee, Dionex.Chromeleon.Instruments.Client.IInstrument instrument) : base(adaptee)
        {
            SubscribeInternal();
            Instrument = instrument;

            // QueueItems builds its SequenceQueue from Instrument on first access, so this
            // subscription has to come after Instrument is assigned. Because the getter caches
            // that instance, the handler stays attached to the collection every later caller
            // receives.
            QueueItems.CollectionModified += OnQueueItemsQueueModified;
        }

        /// <summary>
        /// Gets the instrument to instrument.
        /// </summary>
        /// <value>
        /// The instrument.
        /// </value>
        protected Dionex.Chromeleon.Instruments.Client.IInstrument Instrument { get; private set; }

        /// <summary>
        /// Occurs when an injection run was stopped or finished normally.
        /// This event is also raised when the instrument goes offline or when the override control is destructed accidentally.
        /// </summary>
        public event EventHandler<InjectionChangedEventArgs> InjectionRunEnded;

        /// <summary>
        /// Occurs when an injection run has actually started to run, which is when the injection is actually started.
        /// </summary>
        public event EventHandler<InjectionChangedEventArgs> InjectionRunStarted;

        /// <summary>
        /// Raises the property synchronization event.
        /// </summary>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertySynchronization(PropertyChangedEventArgs args)
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<PropertyChangedEventArgs> handler = PropertySynchronization;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Subscribes this instance.
        /// </summary>
        private void SubscribeInternal()
        {
            SynchronizationContext context = SynchronizationContext.Current;

            try
            {
                // Subscriptions below are made with no current SynchronizationContext, so anything
                // the adaptee captures while a handler is attached sees null rather than the
                // caller's context.
                SynchronizationContext.SetSynchronizationContext(null);

                Adaptee.PropertyChanged += OnAdapteePropertyChanged;
                Adaptee.InjectionEnded += OnAdapteeInjectionEnded;
                Adaptee.InjectionStarted += OnAdapteeInjectionStarted;
            }
            finally
            {
                // The caller's context is put back in finally, so it is restored even when one of
                // the subscriptions throws.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// Fires the property changed event.
        /// </summary>
        /// <typeparam name="TProp">The type of the property.</typeparam>
        /// <param name="expression">The expression.</param>
        /// <exception cref="System.ArgumentNullException">expression</exception>
        private void FirePropertyChanged<TProp>(Expression<Func<TProp>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            // Only a lambda whose body is a member access, such as () => QueueItems, is accepted.
            // With any other body membExpr is null and the next line throws
            // NullReferenceException.
            var membExpr = expression.Body as MemberExpression;
            string propertyName = membExpr.Member.Name;

            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Adds an queue item and awaits the result of the adding
        /// </summary>
        /// <param name="url">The Url of the sequence.</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>Task used to await the execution</returns>
        private Task AddItemAsync(Uri url, CancellationToken token)
        {
            // A null url throws ArgumentNullException from the call itself, not from the returned
            // task.
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // If the token is already cancelled when StartNew runs, the task ends Canceled without
            // running the body.
            Task addTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    InstrumentExtensions.PerformAction(() =>
                    {
                        // Each wait needs the concrete SequenceQueue for its ListSynchronize
                        // event; any other ISequenceQueue ends in SdkException.
                        SequenceQueue sequenceQueue = QueueItems as SequenceQueue;

                        if (sequenceQueue == null)
                        {
                            throw new SdkException(Resources.InternalError);
                        }

                        // Signaled once the requested URI appears in the queue. handlerSync makes
                        // sure two ListSynchronize callbacks never evaluate the queue at the same
                        // time.
                        var resetEvent = new ManualResetEvent(false);
                        object handlerSync = new object();

                        // Subscribe to event first!!
                        EventHandler handler = (sender, args) =>
                        {
                            bool lockTaken = false;

                            try
                            {
                                Monitor.Enter(handlerSync, ref lockTaken);

                                // Once the event is signaled, later notifications are ignored.
                                if (resetEvent.WaitOne(0))
                                {
                                    return;
                                }

                                Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                                if (sequenceQueue.Any(predicate))
                                {
                                    resetEvent.Set();
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    // ensure that the lock is released
                                    Monitor.Exit(handlerSync);
                                }
                            }
                        };

                        try
                        {
                            Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                            // Duplicates are refused: a URI matching an item already queued fails
                            // the task with InstrumentException before the adaptee is called.
                            if (sequenceQueue.Any(predicate))
                            {
                                throw new InstrumentException(Resources.AddQueueItemAlreadyExists);
                            }

                            //must be subscribed before AddQueueItem
                            sequenceQueue.ListSynchronize += handler;
                            Adaptee.AddQueueItem(url);

                            Func<ISequenceQueueItem, bool> predicate2 = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                            // Checked again after the call, so the wait does not depend on another
                            // ListSynchronize notification if the item is already listed.
                            if (sequenceQueue.Any(predicate2))
                            {
                                resetEvent.Set();
                            }

                            // WaitAny returns the lowest signaled index, so a confirmation that
                            // arrives together with cancellation is reported as success.
                            int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle });

                            switch (handle)
                            {
                                case 0:
                                    s_Logger.InfoFormat("Queue item added: {0}", url);
                                    break;
                                case 1:
                                    s_Logger.WarnFormat("Add queue item cancelled: {0}", url);
                                    // Throws OperationCanceledException carrying the same token
                                    // that was passed to StartNew, so the task ends Canceled
                                    // rather than Faulted.
                                    token.ThrowIfCancellationRequested();
                                    break;
                            }
                        }
                        finally
                        {
                            sequenceQueue.ListSynchronize -= handler;
                        }
                    }
                    );
                }
                catch (Exception ex)
                {
                    // Every failure, cancellation included, is logged as an error and rethrown
                    // unchanged, so the task keeps its original exception.
                    string message = string.Format("Failed to add queue item: {0}", url);
                    QueueControl.s_Logger.Error(message, ex);
                    throw;
                }
            }
                , token);

            return addTask;
        }
        
        /// <summary>
        /// Removes the item at index and results in awating the execution.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>Task used to await the execution</returns>
        private Task RemoveItemAsync(int index, CancellationToken token)
        {
            // The range check and item snapshot run synchronously in PerformAction, so a bad index
            // throws from this call rather than from the returned task.
            Task removeTask = null;

            InstrumentExtensions.PerformAction(() =>
            {
                SequenceQueue sequenceQueue = QueueItems as SequenceQueue;

                if (sequenceQueue == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // The snapshot is used to validate the index and to capture the URI that
                // identifies the item afterwards. With 3 items, valid indexes are 0, 1 and 2;
                // index 3 or -1 throws IndexOutOfRangeException.
                List<ISequenceQueueItem> queueItems = sequenceQueue.ToList();

                //index is 0 based
                if (index < 0 || index >= queueItems.Count)
                {
                    throw new IndexOutOfRangeException(Resources.FailedToRemoveQueueItemIndexRange);
                }

                removeTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The item is removed by index but tracked by URI. Removal counts as done
                        // once no queued item matches this URI, which relies on URIs being unique,
                        // as AddItem enforces for items it adds.
                        var url = queueItems[index].SequenceUri;
                        var resetEvent = new ManualResetEvent(false);
                        // An UploadFailed state fails the removal only after this handler has seen
                        // the item in Uploading. UploadFailed without an observed Uploading keeps
                        // the wait going.
                        bool checkForUploadFailed = false;
                        Exception handlerException = null;
                        object handlerSync = new object();

                        // Subscribe to event first!!
                        EventHandler handler = (sender, args) =>
                            {
                                bool lockTaken = false;

                                try
                                {
                                    Monitor.Enter(handlerSync, ref lockTaken);

                                    if (resetEvent.WaitOne(0))
                                    {
                                        return;
                                    }

                                    Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                                    ISequenceQueueItem currentItem = sequenceQueue.FirstOrDefault(predicate);

                                    if (currentItem == null)
                                    {
                                        resetEvent.Set();
                                    }
                                    else
                                    {
                                        if (currentItem.RunState == SequenceQueueItemState.Uploading)
                                        {
                                            s_Logger.Info("Current state uploading - so we can check for upload failed");
                                            checkForUploadFailed = true;
                                        }

                                        if (checkForUploadFailed && currentItem.RunState == SequenceQueueItemState.UploadFailed)
                                        {
                                            // handlerException is assigned before Set, so the
                                            // waiting thread can read it once WaitAny returns 0
                                            // and rethrow it from the task.
                                            handlerException = new InstrumentException(string.Format(Resources.QueueItemUploadFailed, currentItem.SequenceUri));
                                            resetEvent.Set();
                                        }
                                    }
                                }
                                finally
                                {
                                    if (lockTaken)
                                    {
                                        // ensure that the lock is released
                                        Monitor.Exit(handlerSync);
                                    }
                                }
                            };

                        try
                        {

                            //must be subscribed before RemoveQueueItem
                            sequenceQueue.ListSynchronize += handler;

                            Adaptee.RemoveQueueItem(index);

                            Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                            // If the item is already gone when RemoveQueueItem returns, the wait
                            // completes without any further notification.
                            if (!sequenceQueue.Any(predicate))
                            {
                                resetEvent.Set();
                            }


                            int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle });

                            switch (handle)
                            {
                                case 0:
                                    if (handlerException == null)
                                    {
                                        s_Logger.InfoFormat("Queue item removed: {0}", url);
                                    }
                                    else
                                    {
                                        // The failure recorded by the handler is thrown on the
                                        // task thread, so it faults the returned task.
                                        throw handlerException;
                                    }
                                    break;
                                case 1:
                                    s_Logger.WarnFormat("Remove queue item cancelled: {0}", url);
                                    token.ThrowIfCancellationRequested();
                                    break;
                            }
                        }
                        finally
                        {
                            sequenceQueue.ListSynchronize -= handler;
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Logger.Error("Failed to remove queue item", ex);
                        throw;
                    }
                }
                    , token);
            });

            return removeTask;
        }

        /// <summary>
        /// Moves the item from the current index to the new index and wait for the execution.
        /// </summary>
        /// <param name="currentIndex">Index of the current.</param>
        /// <param name="newIndex">The new index.</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>Task used to await the execution</returns>
        private Task MoveItemAsync(int currentIndex, int newIndex, CancellationToken token)
        {
            Task moveTask = null;

            InstrumentExtensions.PerformAction(() =>
            {
                SequenceQueue sequenceQueue = QueueItems as SequenceQueue;

                if (sequenceQueue == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                List<ISequenceQueueItem> queueItems = sequenceQueue.ToList();

                // Both indexes must lie inside the snapshot. In a queue of 5 items, a move from 4
                // to 0 is accepted, while a move from 5 to 0 or from 0 to -1 throws
                // IndexOutOfRangeException.
                if (currentIndex >= queueItems.Count || currentIndex < 0 || newIndex >= queueItems.Count || newIndex < 0)
                {
                    throw new IndexOutOfRangeException(Resources.FailedToMoveQueueItemIndexRange);
                }

                // This URI identifies the moved item from here on; the move is confirmed by where
                // that item ends up, not by the index arguments.
                Uri uriToMove = queueItems[currentIndex].SequenceUri;

                // A running item can be neither moved nor displaced, so both the source and the
                // target position are checked.
                if (queueItems[currentIndex].IsRunning || queueItems[newIndex].IsRunning)
                {
                    throw new InstrumentException(Resources.MoveQueueItemFailedStatusRunning);
                }

                moveTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var resetEvent = new ManualResetEvent(false);
                        Exception handlerException = null;
                        object handlerSync = new object();

                        // Subscribe to event first!!
                        EventHandler handler = (sender, args) =>
                        {
                            bool lockTaken = false;

                            try
                            {
                                Monitor.Enter(handlerSync, ref lockTaken);

                                if (resetEvent.WaitOne(0))
                                {
                                    return;
                                }

                                Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, uriToMove);

                                ISequenceQueueItem currentItem = sequenceQueue.FirstOrDefault(predicate);

                                if (currentItem != null)
                                {
                                    // Done once the item sits at newIndex. Moving index 3 to 1 in
                                    // a 5-item queue completes when IndexOf returns 1;
                                    // notifications showing the item elsewhere keep the wait
                                    // going.
                                    if (sequenceQueue.IndexOf(currentItem) == newIndex)
                                    {
                                        resetEvent.Set();
                                    }
                                }
                                else
                                {
                                    // The moved item disappearing from the queue ends the wait
                                    // with a failure instead of waiting for cancellation.
                                    handlerException = new InstrumentException(Resources.FailedToMoveQueueItemNotAvailable);
                                    resetEvent.Set();
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    // ensure that the lock is released
                                    Monitor.Exit(handlerSync);
                                }
                            }
                        };

                        try
                        {
                            //must be subscribed before MoveQueueItem
                            sequenceQueue.ListSynchronize += handler;

                            Adaptee.MoveQueueItem(currentIndex, newIndex);

                            Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, uriToMove);

                            // Same check as the handler, for a move that is already reflected when
                            // MoveQueueItem returns. When currentIndex equals newIndex, this
                            // completes at once.
                            ISequenceQueueItem currentItem = sequenceQueue.FirstOrDefault(predicate);

                            if (currentItem != null)
                            {
                                if (sequenceQueue.IndexOf(currentItem) == newIndex)
                                {
                                    resetEvent.Set();
                                }
                            }
                            else
                            {
                                // Here the missing item is thrown directly; finally still removes
                                // the handler.
                                throw new InstrumentException(Resources.FailedToMoveQueueItemNotAvailable);
                            }

                            int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle });

                            switch (handle)
                            {
                                case 0:
                                    if (handlerException == null)
                                    {
                                        s_Logger.Info("Queue item moved");
                                    }
                                    else
                                    {
                                        throw handlerException;
                                    }
                                    break;
                                case 1:
                                    s_Logger.WarnFormat("Move queue item cancelled");
                                    token.ThrowIfCancellationRequested();
                                    break;
                            }
                        }
                        finally
                        {
                            sequenceQueue.ListSynchronize -= handler;
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Logger.Error("Failed to move queue item", ex);
                        throw;
                    }
                }
                , token);
            });

            return moveTask;
        }

        /// <summary>
        /// Resets the state of the item and waits for the execution.
        /// </summary>
        /// <param name="url">The Url of the sequence.</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>Task used to await the execution</returns>
        private Task ResetItemStateAsync(Uri url, CancellationToken token)
        {
            Task resetTask = null;
            Action sequenceQueueResetAction = () =>
                {
                    // A null url throws inside PerformAction on the calling thread, as do the
                    // lookup and state checks below; only the wait runs in the task.
                    if (url == null)
                    {
                        throw new ArgumentNullException("url");
                    }

                    SequenceQueue sequenceQueue = QueueItems as SequenceQueue;

                    if (sequenceQueue == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    ISequenceQueueItem foundItem = sequenceQueue.FirstOrDefault((item) => UriHelper.IsUriMatch(item.SequenceUri, url));

                    if (foundItem == null)
                    {
                        throw new InstrumentException(Resources.ResetQueueItemFailedNotAvailable);
                    }
                    else
                    {
                        // Only these end states can be reset: Finished, Cancelled, Failed,
                        // UploadFailed and DownloadFailed. Any other state, Pending included,
                        // throws ResetQueueItemFailedItemState.
                        if (foundItem.RunState == SequenceQueueItemState.Finished || foundItem.RunState == SequenceQueueItemState.Cancelled
                            || foundItem.RunState == SequenceQueueItemState.Failed || foundItem.RunState == SequenceQueueItemState.UploadFailed
                            || foundItem.RunState == SequenceQueueItemState.DownloadFailed)
                        {
                            // The wait task is created only after every check above has passed.
                            resetTask = Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    var resetEvent = new ManualResetEvent(false);
                                    Exception taskException = null;
                                    object handlerSync = new object();

                                    // Subscribe to event first!!
                                    EventHandler handler = (sender, args) =>
                                    {
                                        bool lockTaken = false;

                                        try
                                        {
                                            Monitor.Enter(handlerSync, ref lockTaken);

                                            if (resetEvent.WaitOne(0))
                                            {
                                                return;
                                            }

                                            Func<ISequenceQueueItem, bool> predicate = (item) => UriHelper.IsUriMatch(item.SequenceUri, url);

                                            ISequenceQueueItem currentItem = sequenceQueue.FirstOrDefault(predicate);

                                            if (currentItem != null)
                                            {
                                                // A reset is confirmed by the item reaching Pending;
                                                // any other state keeps the wait going.
                                                if (currentItem.RunState == SequenceQueueItemState.Pending)
                                                {
                                                    resetEvent.Set();
                                                }
                                            }
                                            else
                                            {
                                                // The item vanishing from the queue ends the wait
                                                // with a failure.
                                                taskException = new InstrumentException(Resources.ResetQueueItemFailedNotAvailable);
                                                resetEvent.Set();
                                            }
                                        }
                                        finally
                                        {
                                            if (lockTaken)
                                            {
                                                // ensure that the lock is released
                                                Monitor.Exit(handlerSync);
                                            }
                                        }
                                    };

                                    try
                                    {
                                        //must be subscribed before ResetQueueItemState
                                        sequenceQueue.ListSynchronize += handler;

                                        Adaptee.ResetQueueItemState(url);

                                        //if already in correct state - ChCore won't raise event
                                        if (foundItem.RunState == SequenceQueueItemState.Pending)
                                        {
                                            resetEvent.Set();
                                        }

                                        int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle }
                                            );

                                        switch (handle)
                                        {
                                            case 0:
                                                if (taskException == null)
                                                {
                                                    s_Logger.InfoFormat("Queue item resetted: {0}", url);
                                                }
                                                else
                                                {
                                                    throw taskException;
                                                }
                                                break;
                                            case 1:
                                                s_Logger.WarnFormat("Queue item reset cancelled: {0}", url);
                                                token.ThrowIfCancellationRequested();
                                                break;
                                        }
                                    }
                                    finally
                                    {
                                        sequenceQueue.ListSynchronize -= handler;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    var message = string.Format("Failed to reset queue item: {0}", url);
                                    s_Logger.Error(message, ex);
                                    throw;
                                }

                            }
                                , token);
                        }
                        else
                        {
                            throw new InstrumentException(Resources.ResetQueueItemFailedItemState);
                        }
                    }
                };

            InstrumentExtensions.PerformAction(sequenceQueueResetAction);

            return resetTask;
        }

        /// <summary>
        /// Performs the task of setting the completion operation state of the queue object
        /// </summary>
        /// <param name="operation">The completion operation state.</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>Task used to await the execution</returns>
        private Task SetCompletionOperationAsync(QueueCompletionOperation operation, CancellationToken token)
        {
            // Unlike the item operations, everything here runs inside the task, so every failure
            // surfaces from the task.
            Task setCompletionOperationTask = Task.Factory.StartNew(() =>
            {
                //Set the completion operation
                try
                {

                    InstrumentExtensions.PerformAction(() =>
                    {
                        var resetEvent = new ManualResetEvent(false);
                        object handlerSync = new object();

                        // Subscribe to event first!!
                        EventHandler<PropertyChangedEventArgs> handler = (sender, args) =>
                            {
                                bool lockTaken = false;

                                try
                                {
                                    Monitor.Enter(handlerSync, ref lockTaken);

                                    if (resetEvent.WaitOne(0))
                                    {
                                        return;
                                    }

                                    // The property name alone is not enough: the wait ends only
                                    // once CompletionOperation reads back the requested value.
                                    if (string.Equals(args.PropertyName, QueueControlPropertyNames.CompletionOperation,
                                        StringComparison.OrdinalIgnoreCase) && this.CompletionOperation == operation)
                                    {
                                        resetEvent.Set();
                                    }
                                }
                                finally
                                {
                                    if (lockTaken)
                                    {
                                        // ensure that the lock is released
                                        Monitor.Exit(handlerSync);
                                    }
                                }
                            };

                        try
                        {
                            //must be subscribed before SetCompletionOperation
                            this.PropertySynchronization += handler;

                            Adaptee.SetCompletionOperation(operation.GetAdaptee());

                            // Checked directly after the call, so no notification is needed when
                            // the value already matches.
                            if (this.CompletionOperation == operation)
                            {
                                resetEvent.Set();
                            }

                            int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle });

                            switch (handle)
                            {
                                case 0:
                                    s_Logger.InfoFormat("Completion operation state applied: {0}", operation);
                                    break;
                                case 1:
                                    s_Logger.WarnFormat("Completion operation state cancelled: {0}", operation);
                                    token.ThrowIfCancellationRequested();
                                    break;
                            }
                        }
                        finally
                        {
                            this.PropertySynchronization -= handler;
                        }
                    }
                    );
                }
                catch (Exception ex)
                {
                    var message = string.Format("Setting the completion operation failed: {0}", operation);
                    s_Logger.Error(message, ex);
                    throw;
                }
            },
                token);

            return setCompletionOperationTask;
        }

        /// <summary>
        /// Performs the setting of an emergency method
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to use as the emergency method</param>
        /// <param name="token">A Cancellationtoken used to cancel the method</param>
        /// <returns>See <see cref="IReadyCheckResults"/>.</returns>
        private Task<IReadyCheckResults> SetEmergencyMethodAsync(Uri instrumentMethod, CancellationToken token)
        {
            Task<IReadyCheckResults> setEmergencyMethodTask = Task.Factory.StartNew(() =>
                {
                    IReadyCheckResults results = null;

                    try
                    {

                        InstrumentExtensions.PerformAction(() =>
                        {
                            var resetEvent = new ManualResetEvent(false);
                            object handlerSync = new object();

                            // Subscribe to event first!!
                            EventHandler<PropertyChangedEventArgs> handler = (sender, args) =>
                                {
                                    bool lockTaken = false;

                                    try
                                    {
                                        Monitor.Enter(handlerSync, ref lockTaken);

                                        if (resetEvent.WaitOne(0))
                                        {
                                            return;
                                        }

                                        // CheckForEmergencyMethod compares against the
                                        // EmergencyMethod getter, which reports LocalUrl once the
                                        // method is downloaded and OriginalUrl before that.
                                        if (string.Equals(args.PropertyName, QueueControlPropertyNames.EmergencyMethod,
                                            StringComparison.OrdinalIgnoreCase) && this.CheckForEmergencyMethod(instrumentMethod, this.EmergencyMethod))
                                        {
                                            resetEvent.Set();
                                        }
                                    }
                                    finally
                                    {
                                        if (lockTaken)
                                        {
                                            // ensure that the lock is released
                                            Monitor.Exit(handlerSync);
                                        }
                                    }
                                };

                            try
                            {
                                //must be subscribed before SetEmergencyMethod
                                this.PropertySynchronization += handler;

                                Dionex.Chromeleon.Instruments.Server.EmergencyMethod emergencyMethod = new Dionex.Chromeleon.Instruments.Server.EmergencyMethod(instrumentMethod);

                                results = new ReadyCheckResults(Adaptee.SetEmergencyMethod(emergencyMethod));

                                //The SetEmergencyMethod call doesn't necessary cause the 'EmergencyMethod' property to change.
                                //For example, just calling the SetEmergencyMethod twice in a row would cause the 'EmergencyMethod' property
                                //to only change on the first invocation but not the second. This is due to the return value containing errors.
                                //Since the emergency method hasn't change do to the error, checking the EmergencyMethod property
                                //wouldn't be enough to determine when SetEmergencyMethod had completed.
                                if (results.Items.Any(item =>
                                    item.Level == AuditLevel.Error ||
                                    item.Level == AuditLevel.Abort) ||
                                        this.CheckForEmergencyMethod(instrumentMethod, this.EmergencyMethod))
                                {
                                    resetEvent.Set();
                                }

                                int handle = WaitHandle.WaitAny(new WaitHandle[] { resetEvent, token.WaitHandle });

                                switch (handle)
                                {
                                    case 0:
                                        s_Logger.InfoFormat("Emergency method applied: {0}", instrumentMethod);
                                        break;
                                    case 1:
                                        s_Logger.WarnFormat("Assigning emergency method cancelled: {0}", instrumentMethod);
                                        token.ThrowIfCancellationRequested();
                                        break;
                                }
                            }
                            finally
                            {
                                this.PropertySynchronization -= handler;
                            }


                        }
                        );
                    }
                    catch (Exception ex)
                    {
                        var message = string.Format("Failed to set emergency method: {0}", instrumentMethod);
                        s_Logger.Error(message, ex);
                        throw;
                    }

                    // results is assigned only inside the action; on cancellation the task ends
                    // before this line.
                    return results;
                },
                token);

            return setEmergencyMethodTask;
        }

        /// <summary>
        /// Handles the CollectionModified event of the QueueItems control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnQueueItemsQueueModified(object sender, EventArgs e)
        {
            // Any change to the queue collection is reported as a change of QueueItems, even
            // though the property keeps returning the same instance.
            FirePropertyChanged(() => QueueItems);
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Adaptee control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnAdapteePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Emergency method, QueueControl property
            if (string.Equals(e.PropertyName, QueueControlPropertyNames.EmergencyMethod))
            {
                // Names are compared ordinally and case-sensitively; a name matching none of these
                // branches is not forwarded at all. Waiters on PropertySynchronization are
                // signaled before PropertyChanged is raised for the same change.
                OnPropertySynchronization(e);
                FirePropertyChanged(() => EmergencyMethod);
            }
            else if (string.Equals(e.PropertyName, QueueControlPropertyNames.CurrentInjectionUri))
            {
                FirePropertyChanged(() => CurrentInjectionUri);
            }
            else if (string.Equals(e.PropertyName, QueueControlPropertyNames.PreviousInjectionUri))
            {
                FirePropertyChanged(() => PreviousInjectionUri);
            }
            else if (string.Equals(e.PropertyName, QueueControlPropertyNames.QueueState))
            {
                FirePropertyChanged(() => QueueState);
            }
            else if (string.Equals(e.PropertyName, QueueControlPropertyNames.CompletionOperation))
            {
                OnPropertySynchronization(e);
                FirePropertyChanged(() => CompletionOperation);
            }
        }

        /// <summary>
        /// Handles the InjectionStarted event of the Adaptee control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dionex.Chromeleon.Instruments.Client.InjectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnAdapteeInjectionStarted(object sender, Dionex.Chromeleon.Instruments.Client.InjectionChangedEventArgs e)
        {
            var args = new InjectionChangedEventArgs(e.InjectionUri);
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<InjectionChangedEventArgs> handler = InjectionRunStarted;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Handles the InjectionEnded event of the Adaptee control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dionex.Chromeleon.Instruments.Client.InjectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnAdapteeInjectionEnded(object sender, Dionex.Chromeleon.Instruments.Client.InjectionChangedEventArgs e)
        {
            var args = new InjectionChangedEventArgs(e.InjectionUri);
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<InjectionChangedEventArgs> handler = InjectionRunEnded;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// See <see cref="IQueueControl.EmergencyMethod"/>.
        /// </summary>
        public Uri EmergencyMethod
        {
            // Returns the local copy's URL once the method has been downloaded, the original URL
            // until then, and null when the adaptee has none.
            get
            {
                //returns the url of the uploaded
                if (Adaptee.EmergencyMethod == null)
                {
                    return null;
                }


                if (Adaptee.EmergencyMethod.IsDownloaded)
                {
                    return Adaptee.EmergencyMethod.LocalUrl;
                }
                else
                {
                    return Adaptee.EmergencyMethod.OriginalUrl;
                }
            }
        }

        #region IQueueControl Members

        /// <summary>
        /// Add a sequence to the queue.
        /// </summary>
        /// <param name="sequenceUrl">The URI of the sequence to be added.</param>
        public void AddItem(Uri sequenceUrl)
        {
            var cancellationSource = new CancellationTokenSource();
            var addItemTask = this.AddItemAsync(sequenceUrl, cancellationSource.Token);

            // Wait rethrows any fault or cancellation of the task wrapped in AggregateException.
            // On timeout the token is cancelled, and the second Wait blocks until the task stops.
            if (!addItemTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                addItemTask.Wait();
            }
        }

        /// <summary>
        /// Async variation of the <see cref="AddItem"/> method
        /// </summary>
        /// <param name="url">The Url of the sequence.</param>
        /// <returns>Task used to await the execution</returns>
        public Task AddItemAsync(Uri url)
        {
            // A default token is never cancelled, so this overload has no timeout: the task ends
            // only on confirmation or failure.
            return AddItemAsync(url, new CancellationToken());
        }

        /// <summary>
        /// Clears the queue of sequences that have not yet been run.
        /// </summary>
        /// <param name="index">The index of the queue item to remove</param>
        public void RemoveItem(int index)
        {
            var cancellationSource = new CancellationTokenSource();
            var removeTask = this.RemoveItemAsync(index, cancellationSource.Token);

            if (!removeTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                removeTask.Wait();
            }
        }

        /// <summary>
        /// Async variation of the <see cref="RemoveItem"/> method
        /// </summary>
        /// <param name="index">The index of the queue item to remove</param>
        /// <returns>Task used to await the execution</returns>
        public Task RemoveItemAsync(int index)
        {
            return RemoveItemAsync(index, new CancellationToken());
        }

        /// <summary>
        /// Move queue item from current index to new index
        /// </summary>
        /// <param name="currentIndex">Current index</param>
        /// <param name="newIndex">New Index where the item should be placed</param>
        public void MoveItem(int currentIndex, int newIndex)
        {
            var cancellationSource = new CancellationTokenSource();
            var moveTask = MoveItemAsync(currentIndex, newIndex, cancellationSource.Token);

            if (!moveTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                moveTask.Wait();
            }
        }

        /// <summary>
        /// Async varition of the <see cref="MoveItem"/> method 
        /// </summary>
        /// <param name="currentIndex">Current index</param>
        /// <param name="newIndex">New Index where the item should be placed</param>
        /// <returns>Task used to await the execution</returns>
        public Task MoveItemAsync(int currentIndex, int newIndex)
        {
            return MoveItemAsync(currentIndex, newIndex, new CancellationToken());
        }

        /// <summary>
        /// Resets the state of the item in the instrument Queue at a given URI that needs to be reset.
        /// </summary>
        /// <param name="sequenceUri">The URI of the Sequence Run File.</param>
        public void ResetItemState(Uri sequenceUri)
        {
            var cancellationSource = new CancellationTokenSource();
            var resetTask = ResetItemStateAsync(sequenceUri, cancellationSource.Token);

            if (!resetTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                resetTask.Wait();
            }
        }
        /// <summary>
        /// Async variation of the <see cref="ResetItemState(Uri)"/> method.
        /// </summary>
        /// <param name="url">The Url of the sequence.</param>
        /// <returns>Task used to await the execution</returns>
        public Task ResetItemStateAsync(Uri url)
        {
            return ResetItemStateAsync(url, new CancellationToken());
        }

        /// <summary>
        /// Sets the completion operation state of the queue object
        /// </summary>
        /// <param name="operation">The completion operation state.</param>
        public void SetCompletionOperation(QueueCompletionOperation operation)
        {
            var cancellationSource = new CancellationTokenSource();
            var setCompletionOperationTask = this.SetCompletionOperationAsync(operation, cancellationSource.Token);

            if (!setCompletionOperationTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                setCompletionOperationTask.Wait();
            }
        }

        /// <summary>
        /// Async version of the <seealso cref="SetCompletionOperation"/> method
        /// </summary>
        /// <param name="operation">The completion operation state.</param>
        /// <returns>Task used to await the execution</returns>
        public Task SetCompletionOperationAsync(QueueCompletionOperation operation)
        {
            return this.SetCompletionOperationAsync(operation, new CancellationToken());
        }

        /// <summary>
        /// Checks if the provided Uri in the expected Uri of the emergency method. If either one is null, then it checks
        /// to see if both are null.
        /// </summary>
        /// <param name="expected">The expected Uri of the emergency method.</param>
        /// <param name="current">The actual Uri of the emergency method.</param>
        /// <returns>True if the provided value is expected, false otherwise.</returns>
        private bool CheckForEmergencyMethod(Uri expected, Uri current)
        {
            // A null expected URI stands for having no emergency method, so it matches only a null
            // current value. For (null, null) the result is true, and for (null, some URI) it is
            // false; a non-null expected value goes to UriHelper.IsUriMatch.
            if(expected == null)
            {
                return current == null;
            }

            return UriHelper.IsUriMatch(expected, current);
        }

        /// <summary>
        /// Sets the emergency method for up load and assigns it to the instrument's queue object
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to use as the emergency method</param>
        /// <returns>See <see cref="IReadyCheckResults"/>.</returns>
        public IReadyCheckResults SetEmergencyMethod(Uri instrumentMethod)
        {
            IReadyCheckResults results = null;

            var cancellationSource = new CancellationTokenSource();
            var setEmergencyMethodTask = this.SetEmergencyMethodAsync(instrumentMethod, cancellationSource.Token);

            // Results are read only when the task finishes inside the timeout. After a timeout the
            // method either throws from Wait or returns null.
            if (!setEmergencyMethodTask.Wait(TimeSpan.FromSeconds(QueueOperationTimeoutSeconds)))
            {
                cancellationSource.Cancel();
                setEmergencyMethodTask.Wait();
            }
            else
            {
                results = setEmergencyMethodTask.Result;
            }

            return results;
        }

        /// <summary>
        /// Async version of the <see cref="SetEmergencyMethod(Uri)"/>
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to use as the emergency method</param>
        /// <returns> Returns Task asynchronously from <see cref="IReadyCheckResults"/>.</returns>
        public Task<IReadyCheckResults> SetEmergencyMethodAsync(Uri instrumentMethod)
        {
            return this.SetEmergencyMethodAsync(instrumentMethod, new CancellationToken());
        }

        /// <summary>
        /// Check the queue and start the queue if all checks pass.
        /// </summary>
        /// <returns>Results of the overall check to see if the queue will or will not start</returns>
        /// <remarks>
        ///    Items inside the Results.Items collections with Level AuditLevel.Error or AuditLevel.Fatal
        ///    indicate that the queue will not start.
        ///    Some non-critical errors are not returned from this operation. Subsequently calling ForceQueueStart
        ///    will always successfully start the Queue.
        /// </remarks>
        public IReadyCheckResults CheckAndStartQueue()
        {
            return CheckAndStartQueue(null);
        }

        /// <summary>
        /// Check the queue and start the queue if all checks pass.
        /// </summary>
        /// <param name="controller">
        /// A callback used to respond to requests of approval for override actions.
        /// Note: Due to threading issues, if null is provided, then the default action for
        /// a ready check controller will be to cancel. The default action can not be changed.
        /// </param>       
        /// <returns>Results of the overall check to see if the queue will or will not start</returns>
        /// <remarks>
        ///    Items inside the Results.Items collections with Level AuditLevel.Error or AuditLevel.Fatal
        ///    indicate that the queue will not start.
        ///    Some non-critical errors are not returned from this operation. Subsequently calling ForceQueueStart
        ///    will always successfully start the Queue.
        /// </remarks>
        public IReadyCheckResults CheckAndStartQueue(IReadyCheckController controller)
        {
            // The caller's controller is wrapped even when it is null; the wrapper, not the
            // caller's object, is handed to the adaptee.
            ReadyCheckController internalController = new ReadyCheckController(controller);
            IReadyCheckResults results = null;

            InstrumentExtensions.PerformAction(() =>
            {
                results = new ReadyCheckResults(Adaptee.CheckAndStartQueue(internalController));
            });

            return results;
        }

        /// <summary>
        /// Gets the completion operation.
        /// </summary>
        public QueueCompletionOperation CompletionOperation
        {
            get
            {
                return Adaptee.CompletionOperation.GetSdkWrapper();
            }
        }

        /// <summary>
        /// Gets or sets the URI of the Sequence Run that is currently injecting.
        /// </summary>
        public Uri CurrentInjectionUri
        {
            get
            {
                return Adaptee.CurrentInjectionUri;
            }
        }

        /// <summary>
        /// Starts the queue ignoring any warnings from the ready check.
        /// </summary>
        /// <param name="controller">
        /// A callback used to respond to requests of approval for override actions.
        /// Note: Due to threading issues, if null is provided, then the default action for
        /// a ready check controller will be to cancel. The default action can not be changed.
        /// </param>
        /// <returns> See <see cref="IReadyCheckResults"/></returns>
        /// <remarks>
        /// Usage of this is generally discouraged as the queue might not be in a good known state.
        /// Errors aside from circumstances in which the method is not close to having the queue generally.
        /// start... for example, the queue is running; if the timeout has not expired yet...
        /// </remarks>
        public IReadyCheckResults ForceQueueStart(IReadyCheckController controller)
        {
            ReadyCheckController internalController = new ReadyCheckController(controller);
            IReadyCheckResults results = null;

            InstrumentExtensions.PerformAction(() =>
            {
                results = new ReadyCheckResults(Adaptee.ForceSequenceQueueStart(internalController));
            });

            return results;
        }

        /// <summary>
        /// Starts the queue ignoring any warnings from the ready check.
        /// </summary>
        /// <returns> See <see cref="IReadyCheckResults"/></returns>
        /// <remarks>
        /// Usage of this is generally discouraged as the queue might not be in a good known state.
        /// Errors aside from circumstances in which the method is not close to having the queue generally.
        /// start... for example, the queue is running; if the timeout has not expired yet...
        /// </remarks>
        public IReadyCheckResults ForceQueueStart()
        {
            return ForceQueueStart(null);
        }

        /// <summary>
        /// Gets the URI of the Sequence Run that has been most recently injected.
        /// </summary>
        public Uri PreviousInjectionUri
        {
            get
            {
                return Adaptee.PreviousInjectionUri;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether there are sequences that need to be run and those sequences are able
        /// to be run.
        /// </summary>
        public SequenceQueueState QueueState
        {
            get
            {
                return Adaptee.QueueState.GetSdkWrapper();
            }
        }

        /// <summary>
        /// Checks to see if the submitted Sequence can be run under the current configuration.
        /// </summary>
        /// <param name="controller">
        /// A callback used to respond to requests of approval for override actions.
        /// Note: Due to threading issues, if null is provided, then the default action for
        /// a ready check controller will be to cancel. The default action can not be changed.
        /// </param>
        /// <returns>See <see cref="IReadyCheckResults"/></returns>
        public IReadyCheckResults ReadyCheck(IReadyCheckController controller)
        {
            ReadyCheckController internalController = new ReadyCheckController(controller);
            IReadyCheckResults results = null;

            InstrumentExtensions.PerformAction(() =>
            {
                results = new ReadyCheckResults(Adaptee.ReadyCheck(internalController));
            });

            return results;
        }

        /// <summary>
        /// Checks to see if the submitted Sequence can be run under the current configuration.
        /// </summary>
        /// <returns>See <see cref="IReadyCheckResults"/></returns>
        public IReadyCheckResults ReadyCheck()
        {
            return ReadyCheck(null);
        }

        /// <summary>
        /// Stops the sequence queue using the timing as defined by the <see cref="StopOption"/>
        /// </summary>
        /// <param name="stopOption">The parameter defining the timing of when to stop the queue.</param>
        /// <exception cref="InstrumentException">
        /// See InstrumentException.
        /// </exception>
        public void StopQueue(StopOption stopOption)
        {
            InstrumentExtensions.PerformAction(() =>
            {
                Adaptee.StopQueue(stopOption.GetAdaptee());
            });
        }

        /// <summary>
        /// The report policies are the server's; the queue applies them to each finished sequence
        /// that a reporting monitor watches.
        /// </summary>
        public bool EnforceSaveElectronicReport
        {
            get { return Adaptee.EnforceSaveElectronicReport; }
        }

        public bool EnforcePrintReport
        {
            get { return Adaptee.EnforcePrintReport; }
        }

        public bool EnforceExportReport
        {
            get { return Adaptee.EnforceExportReport; }
        }

        public void CreateReportingMonitor(Uri sequenceUri)
        {
            if (sequenceUri == null)
            {
                throw new ArgumentNullException("sequenceUri");
            }

            InstrumentExtensions.PerformAction(() =>
            {
                Adaptee.CreateReportingMonitor(sequenceUri);
            });
        }

        public ISequenceQueue QueueItems
        {
            get
            {
                // Created on first access and reused afterwards, so the CollectionModified handler
                // attached in the constructor stays on the instance callers see.
                if (m_QueueItems == null)
                {
                    m_QueueItems = new SequenceQueue(Adaptee.QueueItems, Instrument);
                }
                return m_QueueItems;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Evoke the PropertyChanged event
        /// </summary>
        protected virtual void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
