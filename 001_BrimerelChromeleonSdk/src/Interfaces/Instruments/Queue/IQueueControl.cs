using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue
{
    /// <summary>
    /// Defines the completion operation that is run after the instrument has finished
    /// the queue.
    /// </summary>
    public enum QueueCompletionOperation
    {
        /// <summary>Default value for this enumeration.</summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// None is 1, distinct from UnknownEnumValue at 0, so an unset field never reads as an
        /// explicit choice of no operation.
        /// </summary>
        None = 1,

        /// <summary>
        /// One of the three choices SetCompletionOperation documents: smart standby, smart shutdown
        /// or no operation.
        /// </summary>
        RunSmartShutdown = 2,

        /// <summary>
        /// Numbers are explicit; a new operation needs a new number so that 0 to 3 keep their
        /// meaning.
        /// </summary>
        RunSmartStandby = 3
    }

    /// <summary>
    /// The operations that the ready-check dialog can perform.
    /// </summary>
    public enum ReadyCheckOperation
    {
        /// <summary>
        /// Only perform a ready-check and do not start the queue
        /// </summary>
        ReadyCheck,

        /// <summary>
        /// Perform a ready-check and start the queue if the ready-check was successful
        /// </summary>
        CheckAndStart,

        /// <summary>
        /// Perform a ready-check and start the queue, even if the ready-check failed.
        /// </summary>
        ForceStart
    }

    /// <summary>
    /// The operation that instrument should execute before it get stopped.
    /// </summary>
    public enum StopOption
    {
        /// <summary>
        /// The instrument should be stopped immediately
        /// </summary>
        Immediately,

        /// <summary>
        /// The operation should not be stopped until it has finished the current injection
        /// </summary>
        AfterInjection,

        /// <summary>
        /// The operation should not be stopped until it has finished the current sequence
        /// </summary>
        AfterSequence
    }

    /// <summary>
    /// This interface can be implemented to support ready check dialogs
    /// </summary>
    public interface IReadyCheckController
    {
        /// <summary>
        /// True if the user canceled the ready check
        /// </summary>
        bool Canceled { get; }

        /// <summary>
        /// Reports the current state of the ready check process
        /// </summary>
        /// <param name="state">The new ready check state.</param>
        void SetState(ReadyCheckState state);

        /// <summary>
        /// Reports the current operation that is being performed
        /// </summary>
        /// <param name="operation">The operation to set.</param>
        void SetOperation(ReadyCheckOperation operation);
    }

    /// <summary>
    /// Represents the ready-check state
    /// </summary>
    public enum ReadyCheckState
    {
        /// <summary>
        /// The ready-check has been started and all participants are waiting for the transfer to send their messages.
        /// </summary>
        Started,

        /// <summary>
        /// Waiting for transfers to report their ready-check messages
        /// </summary>
        WaitingForTransfers,

        /// <summary>
        /// Waiting for the ready check results to become available
        /// </summary>
        WaitingForResults,

        /// <summary>
        /// The ready-check has been completed
        /// </summary>
        Completed
    }

    /// <summary>
    /// The current state of an item in the sequence queue
    /// </summary>
    public enum SequenceQueueItemState
    {
        /// <summary>Default value for this enumeration.</summary>
        UnknownEnumValue = 0,
        /// <summary>
        /// Values are explicit and Uploading, DownloadFailed, UploadFailed and Paused are numbered
        /// above Finished, so a test such as state &gt; Running also matches Paused; test named
        /// members instead.
        /// </summary>
        Downloading = 1,
        PendingStartAfterDownload = 2,
        Pending = 3,
        WaitingForStart = 4,
        RunningWakeUp = 5,
        RunningSmartStartup = 6,
        /// <summary>
        /// RunningWakeUp and RunningSmartStartup are separate members, so RunState == Running alone
        /// does not cover every running phase; ISequenceQueueItem.IsRunning is reported separately.
        /// </summary>
        Running = 7,
        /// <summary>
        /// Spelled Cancelled here, while IReadyCheckController uses Canceled; searches need both
        /// spellings.
        /// </summary>
        Cancelled = 8,
        Failed = 9,
        Finished = 10,
        Uploading = 11,
        DownloadFailed = 12,
        UploadFailed = 13,
        /// <summary>
        /// Highest value; new states take 15 and up so existing numbers keep their meaning.
        /// </summary>
        Paused = 14
    }

    /// <summary>
    /// Represents a sequence queue item.
    /// </summary>
    public interface ISequenceQueueItem
    {
        /// <summary>
        /// Gets the URL of the sequence that is run
        /// </summary>
        Uri SequenceUri { get; }

        /// <summary>
        /// Gets the download URI of the sequence that is run
        /// </summary>
        Uri DownloadUri { get; }

        /// <summary>
        /// Gets the current state of the queue item.
        /// </summary>
        SequenceQueueItemState RunState { get; }

        /// <summary>
        /// The override flag that controls if the equilibration should be skipped for
        /// the respective queue item.
        /// </summary>
        bool Equilibrate { get; }

        /// <summary>
        /// Determines whether the queue item is currently running
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Determines the start time of the sequence queue item
        /// </summary>
        DateTimeOffset? StartTime { get; }

        /// <summary>
        /// Change the start time of the sequence queue item
        /// </summary>
        /// <param name="time">The new queue start time. If set to null then no start
        /// time is used for the queue item.</param>
        void SetStartTime(DateTimeOffset? time);

        /// <summary>
        /// Change the start time of the sequence queue item
        /// </summary>
        /// <param name="time">The new queue start time. If set to null then no start
        /// time is used for the queue item.</param>
        Task SetStartTimeAsync(DateTimeOffset? time);

        /// <summary>
        /// Change the value of the equilibration override flag for a queue item
        /// </summary>
        /// <param name="equilibrate">The value to set</param>
        void SetEquilibrate(bool equilibrate);

        /// <summary>
        /// Change the value of the equilibration override flag for a queue item
        /// </summary>
        /// <param name="equilibrate">The value to set</param>
        Task SetEquilibrateAsync(bool equilibrate);
    }

    /// <summary>
    /// Represents the state of the sequence queue on an instrument
    /// </summary>
    public enum SequenceQueueState
    {
        /// <summary>
        /// The sequence queue is starting
        /// </summary>
        Starting,

        /// <summary>
        /// The sequence queue is stopping
        /// </summary>
        Stopping,

        /// <summary>
        /// The sequence queue is running
        /// </summary>
        Running,

        /// <summary>
        /// The sequence queue is idle
        /// </summary>
        Idle
    }

    /// <summary>
    /// Represents the interface to control the Chromeleon sequence queue on an instrument.
    /// </summary>
    public interface IQueueControl : INotifyPropertyChanged
    {
        /// <summary>
        /// A URI that points to instrument method that is loaded into the instrument if a sequence queue
        /// stops which cannot be restarted due to an error.
        /// </summary>
        Uri EmergencyMethod { get; }

        /// <summary>
        /// The URI of the injection that is currently started. If no injection has started at all, then
        /// this value is null.
        /// </summary>
        Uri CurrentInjectionUri { get; }

        /// <summary>
        /// The URI of the injection that has been previously finished. The previous injection can be the
        /// same injection as the current injection. If no injection has ever been started, then this
        /// value is null.
        /// </summary>
        Uri PreviousInjectionUri { get; }

        /// <summary>
        /// Gets the state of the sequence queue
        /// </summary>
        SequenceQueueState QueueState { get; }

        /// <summary>
        /// A flag that is available in the UI as check box labeled "Shutdown instrument when the
        /// last item has finished".
        /// </summary>
        QueueCompletionOperation CompletionOperation { get; }

        /// <summary>
        /// Gets a typed list of queue items.
        /// </summary>
        ISequenceQueue QueueItems { get; }

        /// <summary>
        /// Event that is triggered when an injection run is started
        /// </summary>
        event EventHandler<InjectionChangedEventArgs> InjectionRunStarted;

        /// <summary>
        /// Event that is triggered when an injection run is ended
        /// </summary>
        event EventHandler<InjectionChangedEventArgs> InjectionRunEnded;

        /// <summary>
        /// Add a new sequence queue item at the end of the queue.
        /// </summary>
        /// <param name="sequenceUrl">The last used sequence URL or null if the file picker should be shown.</param>
        void AddItem(Uri sequenceUrl);

        /// <summary>
        /// Add a new sequence queue item at the end of the queue.
        /// </summary>
        /// <param name="url">The last used sequence URL or null if the file picker should be shown.</param>
        Task AddItemAsync(Uri url);

        /// <summary>
        /// Removes an item from the sequence queue.
        /// </summary>
        /// <param name="index">Index of the sequence queue item to be removed.</param>
        void RemoveItem(int index);

        /// <summary>
        /// Removes an item from the sequence queue.
        /// </summary>
        /// <param name="index">Index of the sequence queue item to be removed.</param>
        Task RemoveItemAsync(int index);

        /// <summary>
        /// Moves an item in the sequence queue from its current position to a new position.
        /// </summary>
        /// <param name="currentIndex">Index of the sequence queue item to be moved.</param>
        /// <param name="newIndex">Target index.</param>
        void MoveItem(int currentIndex, int newIndex);

        /// <summary>
        /// Moves an item in the sequence queue from its current position to a new position.
        /// </summary>
        /// <param name="currentIndex">Index of the sequence queue item to be moved.</param>
        /// <param name="newIndex">Target index.</param>
        Task MoveItemAsync(int currentIndex, int newIndex);

        /// <summary>
        /// Sets the operation that Chromeleon will perform after the last queue item has finished
        /// </summary>
        /// <param name="operation">The operation to be set. This can be a smart standby, smart shutdown, or no operation at all</param>
        void SetCompletionOperation(QueueCompletionOperation operation);

        /// <summary>
        /// Sets the operation that Chromeleon will perform after the last queue item has finished
        /// </summary>
        /// <param name="operation">The operation to be set. This can be a smart standby, smart shutdown, or no operation at all</param>
        Task SetCompletionOperationAsync(QueueCompletionOperation operation);

        /// <summary>
        /// Sets an instrument method that is used as a fallback time table if the sequence queue
        /// is unable to restart.
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to set.</param>
        /// <returns>Method checking result.</returns>
        IReadyCheckResults SetEmergencyMethod(Uri instrumentMethod);

        /// <summary>
        /// Sets an instrument method that is used as a fallback time table if the sequence queue
        /// is unable to restart.
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to set.</param>
        /// <returns>Method checking result.</returns>
        Task<IReadyCheckResults> SetEmergencyMethodAsync(Uri instrumentMethod);

        /// <summary>
        /// Resets the state of a sequence queue item.
        /// </summary>
        /// <param name="sequenceUri">Item to be reset.</param>
        void ResetItemState(Uri sequenceUri);

        /// <summary>
        /// Resets the state of a sequence queue item.
        /// </summary>
        /// <param name="sequenceUri">Item to be reset.</param>
        Task ResetItemStateAsync(Uri sequenceUri);

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <param name="controller">Controller to support user interaction. If the ready check is performed
        /// on a server (outside of a UI dialog) or does not support user interrupts, null can be used here.</param>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults ReadyCheck(IReadyCheckController controller);

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults ReadyCheck();

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <param name="controller">Controller to support user interaction. If the ready check is performed
        /// on a server (outside of a UI dialog) or does not support user interrupts, null can be used here.</param>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults CheckAndStartQueue(IReadyCheckController controller);

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults CheckAndStartQueue();

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <param name="controller">Controller to support user interaction. If the ready check is performed
        /// on a server (outside of a UI dialog) or does not support user interrupts, null can be used here.</param>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults ForceQueueStart(IReadyCheckController controller);

        /// <summary>
        /// Runs a ready check for the sequence queue on the instrument and returns all ready check messages.
        /// <para>
        /// Note that the instrument must be locked by the same client with <see cref="ILockInstrument.LockForWrite"/>
        /// or otherwise this method will throw an exception.
        /// </para>
        /// </summary>
        /// <returns>The list of ready check items.</returns>
        IReadyCheckResults ForceQueueStart();

        /// <summary>
        /// Stops a sequence queue that is either running or has been previously paused.
        /// </summary>
        /// <param name="stopOption">Determines when the sequence queue should be stopped.</param>
        void StopQueue(StopOption stopOption);

        /// <summary>
        /// Defines the enforced policy for saving an electronic report after a queue item has been processed
        /// successfully.
        /// </summary>
        bool EnforceSaveElectronicReport { get; }

        /// <summary>
        /// Defines the enforced policy for printing a report after a queue item has been processed
        /// successfully.
        /// </summary>
        bool EnforcePrintReport { get; }

        /// <summary>
        /// Defines the enforced policy for exporting a report after a queue item has been processed
        /// successfully.
        /// </summary>
        bool EnforceExportReport { get; }

        /// <summary>
        /// Takes a sequence URI, as ResetItemState does; ISequenceQueueItem.SequenceUri supplies
        /// one.
        /// </summary>
        void CreateReportingMonitor(Uri sequenceUri);
    }
}
