/*
 * Converts between the host instrument library and the SDK's own interface types, so SDK callers
 * work only with SDK exceptions and enums. PerformAction runs a caller's delegate and turns four
 * kinds of host exception into their SDK counterparts, logging each one through the shared static
 * log4net logger before rethrowing. The other extension methods convert enum values in one or both
 * directions: GetAdaptee goes from an SDK value to the host value, and GetSdkWrapper goes from a
 * host value to the SDK value. Each conversion is a switch that matches by member name, not by
 * numeric value, and throws ArgumentOutOfRangeException for any value it does not list. The logger
 * is the only state, so the methods can be called in any order.
 */
namespace Brimerel.Chromeleon.Sdk.Utilities
{
    using System;

    using log4net;

    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;

    /// <summary>
    /// Class with extensions for instrument types.
    /// </summary>
    internal static class InstrumentExtensions
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InstrumentExtensions));

        /// <summary>Performs an action and converts the instrument exceptions to instrument exceptions.</summary>
        /// <param name="invoker">The action.</param>
        internal static void PerformAction(Action invoker)
        {
            // Only the delegate call is guarded. A null invoker makes that call throw
            // NullReferenceException, which none of the clauses below catch, so it reaches the
            // caller as is. Any exception type not named in the four clauses also passes through
            // without being logged or wrapped.
            try
            {
                // Action returns nothing, so a caller that needs a result must assign it to a
                // captured variable inside the lambda it passes in.
                invoker();
            }
            catch (Dionex.Chromeleon.Instruments.Client.InstrumentException instrumentException)
            {
                // The log entry is written before the throw because the new exception leaves the
                // method at once. The host exception is passed as log4net's exception argument, so
                // its type and stack trace are recorded, not just its message.
                s_Logger.Error(instrumentException.Message, instrumentException);
                // Both types are written with namespace prefixes because host and SDK each have a
                // type named InstrumentException. The message is copied unchanged and the host
                // exception becomes InnerException, so callers can catch the SDK type and still
                // reach the original cause.
                throw new Interfaces.Instruments.InstrumentException(instrumentException.Message, instrumentException);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException missingPrivilegeException)
            {
                // Catch clauses are tried from top to bottom and the first match wins. This clause
                // and the next one are therefore tested before the general UserManagementException
                // clause further down.
                s_Logger.Error(missingPrivilegeException.Message, missingPrivilegeException);
                // The same pattern as the instrument case applies: the message is kept unchanged
                // and the host exception is kept as the inner exception, so callers can filter on
                // the SDK MissingPrivilegeException.
                throw new Interfaces.UserManagement.MissingPrivilegeException(missingPrivilegeException.Message, missingPrivilegeException);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException notInAnyAccessGroupException)
            {
                // This clause logs with the same logger at the same Error level as the others, so
                // all four translated failures appear under the logger that was created from this
                // class's type.
                s_Logger.Error(notInAnyAccessGroupException.Message, notInAnyAccessGroupException);
                throw new Interfaces.UserManagement.NotInAnyAccessGroupException(notInAnyAccessGroupException.Message, notInAnyAccessGroupException);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.UserManagementException userManagementException)
            {
                // This clause receives a host UserManagementException that the two clauses above
                // did not match. It rethrows that exception as the SDK's general
                // UserManagementException with the same message.
                s_Logger.Error(userManagementException.Message, userManagementException);
                throw new Interfaces.UserManagement.UserManagementException(userManagementException.Message, userManagementException);
            }
        }

        /// <summary>Gets the adaptee of a SDK wrapper.</summary>
        /// <param name="stopOption">The wrapper.</param>
        /// <returns>The adaptee.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stopOption"/> is unknown.</exception>
        public static Dionex.Chromeleon.Instruments.Client.StopOption GetAdaptee(this Interfaces.Instruments.Queue.StopOption stopOption)
        {
            // Converts an SDK stop option to the host value by member name; for example,
            // AfterInjection becomes the host AfterInjection. This class has no conversion in the
            // opposite direction for this type.
            switch (stopOption)
            {
                // Immediately is matched like the other two members; no case receives special
                // handling.
                case Interfaces.Instruments.Queue.StopOption.Immediately:
                    return Dionex.Chromeleon.Instruments.Client.StopOption.Immediately;
                case Interfaces.Instruments.Queue.StopOption.AfterInjection:
                    return Dionex.Chromeleon.Instruments.Client.StopOption.AfterInjection;
                case Interfaces.Instruments.Queue.StopOption.AfterSequence:
                    return Dionex.Chromeleon.Instruments.Client.StopOption.AfterSequence;
                default:
                    // The exception carries only the parameter name, not the value that arrived. A
                    // log entry shows which conversion failed, but not which number caused it.
                    throw new ArgumentOutOfRangeException("stopOption");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="state">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="state"/> is unknown.</exception>
        public static Interfaces.Instruments.Queue.SequenceQueueItemState GetSdkWrapper(this Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState state)
        {
            // The source enum here comes from the host Server namespace, while most other sources
            // in this class come from Client. All fifteen listed states map to the SDK member of
            // the same name. UnknownEnumValue is passed through as an ordinary value and does not
            // raise an exception.
            switch (state)
            {
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.UnknownEnumValue:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.UnknownEnumValue;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Downloading:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Downloading;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.PendingStartAfterDownload:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.PendingStartAfterDownload;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Pending:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Pending;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.WaitingForStart:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.WaitingForStart;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.RunningWakeUp:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.RunningWakeUp;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.RunningSmartStartup:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.RunningSmartStartup;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Running:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Running;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Cancelled:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Cancelled;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Failed:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Failed;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Finished:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Finished;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Uploading:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Uploading;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.DownloadFailed:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.DownloadFailed;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.UploadFailed:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.UploadFailed;
                case Dionex.Chromeleon.Instruments.Server.SequenceQueueItemState.Paused:
                    return Interfaces.Instruments.Queue.SequenceQueueItemState.Paused;
                // A host state with no case in this switch surfaces as
                // ArgumentOutOfRangeException. It is not mapped to UnknownEnumValue.
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="state">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="state"/> is unknown.</exception>
        public static Interfaces.Instruments.Queue.SequenceQueueState GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.SequenceQueueState state)
        {
            // Converts the queue-level state, which is separate from the per-item state above.
            // Each of the four values maps by name; for example, host Stopping becomes SDK
            // Stopping. This switch has no UnknownEnumValue case, so any value other than these
            // four throws.
            switch (state)
            {
                case Dionex.Chromeleon.Instruments.Client.SequenceQueueState.Starting:
                    return Interfaces.Instruments.Queue.SequenceQueueState.Starting;
                case Dionex.Chromeleon.Instruments.Client.SequenceQueueState.Stopping:
                    return Interfaces.Instruments.Queue.SequenceQueueState.Stopping;
                case Dionex.Chromeleon.Instruments.Client.SequenceQueueState.Running:
                    return Interfaces.Instruments.Queue.SequenceQueueState.Running;
                case Dionex.Chromeleon.Instruments.Client.SequenceQueueState.Idle:
                    // Idle is the last value listed. An integer cast to the host enum that matches
                    // none of the four values falls through to the default branch.
                    return Interfaces.Instruments.Queue.SequenceQueueState.Idle;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="state">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="state"/> is unknown.</exception>
        public static Interfaces.Instruments.Queue.QueueCompletionOperation GetSdkWrapper(this Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation state)
        {
            // The GetAdaptee below lists the same four members in the opposite direction. A value
            // converted one way and then back is therefore unchanged; for example, host
            // RunSmartStandby becomes SDK RunSmartStandby and then host RunSmartStandby again.
            switch (state)
            {
                case Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.UnknownEnumValue:
                    return Interfaces.Instruments.Queue.QueueCompletionOperation.UnknownEnumValue;
                case Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.None:
                    // None is a real member that maps to SDK None. It is a separate value from
                    // UnknownEnumValue.
                    return Interfaces.Instruments.Queue.QueueCompletionOperation.None;
                case Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.RunSmartShutdown:
                    return Interfaces.Instruments.Queue.QueueCompletionOperation.RunSmartShutdown;
                case Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.RunSmartStandby:
                    return Interfaces.Instruments.Queue.QueueCompletionOperation.RunSmartStandby;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>Gets the adaptee of a SDK wrapper.</summary>
        /// <param name="state">The wrapper.</param>
        /// <returns>The adaptee.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="state"/> is unknown.</exception>
        public static Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation GetAdaptee(this Interfaces.Instruments.Queue.QueueCompletionOperation state)
        {
            // Converts an SDK completion operation back to the host Server enum. UnknownEnumValue
            // is mapped rather than rejected, so it returns the host UnknownEnumValue. The round
            // trip with the method above only holds while both switches list the same members.
            switch (state)
            {
                case Interfaces.Instruments.Queue.QueueCompletionOperation.UnknownEnumValue:
                    return Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.UnknownEnumValue;
                case Interfaces.Instruments.Queue.QueueCompletionOperation.None:
                    return Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.None;
                case Interfaces.Instruments.Queue.QueueCompletionOperation.RunSmartShutdown:
                    return Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.RunSmartShutdown;
                case Interfaces.Instruments.Queue.QueueCompletionOperation.RunSmartStandby:
                    return Dionex.Chromeleon.Instruments.Server.QueueCompletionOperation.RunSmartStandby;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="state">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="state"/> is unknown.</exception>
        public static Interfaces.Instruments.Queue.ReadyCheckState GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.ReadyCheckState state)
        {
            // Converts the four ready-check states in one direction only, by name; for example,
            // WaitingForResults stays WaitingForResults. This class defines no GetAdaptee for this
            // type.
            switch (state)
            {
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckState.Started:
                    return Interfaces.Instruments.Queue.ReadyCheckState.Started;
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckState.WaitingForTransfers:
                    return Interfaces.Instruments.Queue.ReadyCheckState.WaitingForTransfers;
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckState.WaitingForResults:
                    return Interfaces.Instruments.Queue.ReadyCheckState.WaitingForResults;
                // Completed is matched by name like the others. Its numeric value in the two enums
                // is never compared.
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckState.Completed:
                    return Interfaces.Instruments.Queue.ReadyCheckState.Completed;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="operation">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="operation"/> is unknown.</exception>
        public static Interfaces.Instruments.Queue.ReadyCheckOperation GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.ReadyCheckOperation operation)
        {
            // Maps the three host ready-check operations one to one by name. The default branch
            // reports the parameter name operation, not state as most of the other conversions do.
            switch (operation)
            {
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckOperation.ReadyCheck:
                    return Interfaces.Instruments.Queue.ReadyCheckOperation.ReadyCheck;
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckOperation.CheckAndStart:
                    return Interfaces.Instruments.Queue.ReadyCheckOperation.CheckAndStart;
                case Dionex.Chromeleon.Instruments.Client.ReadyCheckOperation.ForceStart:
                    return Interfaces.Instruments.Queue.ReadyCheckOperation.ForceStart;
                default:
                    throw new ArgumentOutOfRangeException("operation");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="runState">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="runState"/> is unknown.</exception>
        public static InstrumentRunState GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.InstrumentRunState runState)
        {
            // Unlike the other conversions, this one maps many values to one. Eleven host values
            // produce nine SDK values, so callers of this conversion cannot tell a queue wake-up
            // or queue smart startup apart from a plain queue run.
            switch (runState)
            {
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.Idle:
                    return InstrumentRunState.Idle;
                // The stacked case labels share one return. For example,
                // ExecutingQueueSmartStartup yields RunningSequenceQueue, just as
                // RunningSequenceQueue itself does. Because of this the mapping has no exact
                // reverse, and this class defines none.
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.RunningSequenceQueue:
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingQueueWakeUp:
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingQueueSmartStartup:
                    return InstrumentRunState.RunningSequenceQueue;
                // The manual wake-up, startup, shutdown and standby states each keep their own SDK
                // value. They are not folded together like the queue states above.
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingManualWakeUp:
                    return InstrumentRunState.ExecutingManualWakeUp;
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingManualStartup:
                    return InstrumentRunState.ExecutingManualStartup;
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingManualSmartShutdown:
                    return InstrumentRunState.ExecutingManualSmartShutdown;
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingManualSmartStandby:
                    return InstrumentRunState.ExecutingManualSmartStandby;
                // ExecutingMethod and ExecutingScript stay separate one-to-one cases, so callers
                // can still tell a method run from a script run.
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingMethod:
                    return InstrumentRunState.ExecutingMethod;
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.ExecutingScript:
                    return InstrumentRunState.ExecutingScript;
                case Dionex.Chromeleon.Instruments.Client.InstrumentRunState.MonitoringBaseline:
                    return InstrumentRunState.MonitoringBaseline;
                // Any host run state that is not among the eleven values listed above reaches this
                // branch.
                default:
                    throw new ArgumentOutOfRangeException("runState");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="progress">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="progress"/> is unknown.</exception>
        public static Interfaces.Instruments.Progress GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.Progress progress)
        {
            // The result type is qualified with Interfaces.Instruments so that it is the SDK
            // Progress, not the host type of the same simple name. The four values map by name;
            // for example, Failed becomes Failed.
            switch (progress)
            {
                case Dionex.Chromeleon.Instruments.Client.Progress.NotStarted:
                    return Interfaces.Instruments.Progress.NotStarted;
                case Dionex.Chromeleon.Instruments.Client.Progress.Started:
                    return Interfaces.Instruments.Progress.Started;
                case Dionex.Chromeleon.Instruments.Client.Progress.Completed:
                    return Interfaces.Instruments.Progress.Completed;
                case Dionex.Chromeleon.Instruments.Client.Progress.Failed:
                    return Interfaces.Instruments.Progress.Failed;
                default:
                    throw new ArgumentOutOfRangeException("progress");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="checkOption">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="checkOption"/> is unknown.</exception>
        public static MethodCheckOption GetSdkWrapper(this Dionex.Chromeleon.Instruments.Client.MethodCheckOption checkOption)
        {
            // This two-member conversion is paired with the GetAdaptee below. SemanticCheck and
            // ReadyCheck each map to the member of the same name, so a round trip through both
            // methods loses nothing.
            switch (checkOption)
            {
                case Dionex.Chromeleon.Instruments.Client.MethodCheckOption.SemanticCheck:
                    return MethodCheckOption.SemanticCheck;
                case Dionex.Chromeleon.Instruments.Client.MethodCheckOption.ReadyCheck:
                    return MethodCheckOption.ReadyCheck;
                default:
                    throw new ArgumentOutOfRangeException("checkOption");
            }
        }

        /// <summary>Gets the adaptee of a SDK wrapper.</summary>
        /// <param name="checkOption">The wrapper.</param>
        /// <returns>The adaptee.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="checkOption"/> is unknown.</exception>
        public static Dionex.Chromeleon.Instruments.Client.MethodCheckOption GetAdaptee(this MethodCheckOption checkOption)
        {
            // The unqualified MethodCheckOption parameter is the SDK-side type, and the host type
            // is written in full in each return. Any SDK value other than the two listed throws.
            switch (checkOption)
            {
                // SemanticCheck goes to the host member of the same name, matching the forward
                // conversion above.
                case MethodCheckOption.SemanticCheck:
                    return Dionex.Chromeleon.Instruments.Client.MethodCheckOption.SemanticCheck;
                case MethodCheckOption.ReadyCheck:
                    return Dionex.Chromeleon.Instruments.Client.MethodCheckOption.ReadyCheck;
                default:
                    throw new ArgumentOutOfRangeException("checkOption");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="category">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="category"/> cannot be converted to a value in the wrapper.</exception>
        public static AuditTrailMessageCategory GetSdkWrapper(this Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory category)
        {
            // This is the largest conversion in the class: forty-five host categories, each mapped
            // by name to an SDK category. The host categories come from a namespace separate from
            // both the instrument Client and Server namespaces.
            switch (category)
            {
                // UnknownEnumValue is passed through as an ordinary category. Only host values
                // that have no case at all reach the exception.
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.UnknownEnumValue:
                    return AuditTrailMessageCategory.UnknownEnumValue;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Information:
                    return AuditTrailMessageCategory.Information;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Warning:
                    return AuditTrailMessageCategory.Warning;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Error:
                    return AuditTrailMessageCategory.Error;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.AbortError:
                    return AuditTrailMessageCategory.AbortError;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Command:
                    return AuditTrailMessageCategory.Command;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Protocol:
                    return AuditTrailMessageCategory.Protocol;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Message:
                    return AuditTrailMessageCategory.Message;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.Triggered:
                    return AuditTrailMessageCategory.Triggered;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.TriggeredCommand:
                    return AuditTrailMessageCategory.TriggeredCommand;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ManualCommand:
                    return AuditTrailMessageCategory.ManualCommand;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.DeviceLog:
                    return AuditTrailMessageCategory.DeviceLog;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.UserLog:
                    return AuditTrailMessageCategory.UserLog;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.PreconditionLog:
                    return AuditTrailMessageCategory.PreconditionLog;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.PostAcquisitionStep:
                    return AuditTrailMessageCategory.PostAcquisitionStep;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ConditionalClause:
                    return AuditTrailMessageCategory.ConditionalClause;
                // Start and End categories come in pairs, but each half maps independently; for
                // example, InjectionStart stays InjectionStart. Nothing here checks that the two
                // halves of a pair match.
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.InjectionStart:
                    return AuditTrailMessageCategory.InjectionStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.InjectionEnd:
                    return AuditTrailMessageCategory.InjectionEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.MethodStart:
                    return AuditTrailMessageCategory.MethodStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.MethodEnd:
                    return AuditTrailMessageCategory.MethodEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.WakeUpStart:
                    return AuditTrailMessageCategory.WakeUpStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.WakeUpEnd:
                    return AuditTrailMessageCategory.WakeUpEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.StartupStart:
                    return AuditTrailMessageCategory.StartupStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.StartupEnd:
                    return AuditTrailMessageCategory.StartupEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ShutdownStart:
                    return AuditTrailMessageCategory.ShutdownStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ShutdownEnd:
                    return AuditTrailMessageCategory.ShutdownEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.StandbyStart:
                    return AuditTrailMessageCategory.StandbyStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.StandbyEnd:
                    return AuditTrailMessageCategory.StandbyEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SequenceStart:
                    return AuditTrailMessageCategory.SequenceStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SequenceEnd:
                    return AuditTrailMessageCategory.SequenceEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.QueueStart:
                    return AuditTrailMessageCategory.QueueStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.QueueEnd:
                    return AuditTrailMessageCategory.QueueEnd;
                // The system-suitability result categories also map one to one. This includes both
                // NaTo variants, which keep their distinct SDK members.
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstResultFailed:
                    return AuditTrailMessageCategory.SstResultFailed;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstResultPassed:
                    return AuditTrailMessageCategory.SstResultPassed;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstResultNaToFailed:
                    return AuditTrailMessageCategory.SstResultNaToFailed;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstResultNaToPassed:
                    return AuditTrailMessageCategory.SstResultNaToPassed;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstResultNotExecuted:
                    return AuditTrailMessageCategory.SstResultNotExecuted;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstInformation:
                    return AuditTrailMessageCategory.SstInformation;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.SstAbort:
                    return AuditTrailMessageCategory.SstAbort;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.MacroReplacement:
                    return AuditTrailMessageCategory.MacroReplacement;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ManualAcquisitionStart:
                    return AuditTrailMessageCategory.ManualAcquisitionStart;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.ManualAcquisitionEnd:
                    return AuditTrailMessageCategory.ManualAcquisitionEnd;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.InjectionTrayDescription:
                    return AuditTrailMessageCategory.InjectionTrayDescription;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.FractionTrayDescription:
                    return AuditTrailMessageCategory.FractionTrayDescription;
                case Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory.FractionTubeInformation:
                    return AuditTrailMessageCategory.FractionTubeInformation;
                // The documented condition for this exception is that the category cannot be
                // converted. In practice that means a host value with no case in this switch.
                default:
                    throw new ArgumentOutOfRangeException("category");
            }
        }

        /// <summary>
        /// The reverse of the mapping below; Unknown is the host's None.
        /// </summary>
        internal static Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel GetAdaptee(this AuditLevel auditLevel)
        {
            // Twelve levels are listed, and eleven of them map to a member of the same name. For
            // example, Unknown yields the host None, and GetSdkWrapper below turns that None back
            // into Unknown. This method and its mirror are internal, while most other conversions
            // are public, although the enclosing class is internal either way.
            switch (auditLevel)
            {
                // This is the only case where the two member names differ. Every case below pairs
                // identical names.
                case AuditLevel.Unknown:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.None;
                case AuditLevel.Debug:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Debug;
                case AuditLevel.Service:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Service;
                case AuditLevel.Diagnostics:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Diagnostics;
                case AuditLevel.Performance:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Performance;
                case AuditLevel.Expert:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Expert;
                case AuditLevel.Advanced:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Advanced;
                case AuditLevel.Normal:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Normal;
                case AuditLevel.Message:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Message;
                case AuditLevel.Warning:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Warning;
                case AuditLevel.Error:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Error;
                case AuditLevel.Abort:
                    return Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Abort;
                default:
                    throw new ArgumentOutOfRangeException("auditLevel");
            }
        }

        /// <summary>Gets the SDK wrapper for the adaptee.</summary>
        /// <param name="auditLevel">The adaptee.</param>
        /// <returns>The SDK wrapper.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="auditLevel"/> is unknown.</exception>
        internal static AuditLevel GetSdkWrapper(this Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel auditLevel)
        {
            // This is the mirror of GetAdaptee above and covers the same twelve pairs. Converting
            // SDK to host to SDK, or host to SDK to host, returns the starting value for every
            // listed member; for example, Warning goes to Warning and back. A case added to only
            // one of the two switches breaks that round trip with ArgumentOutOfRangeException.
            switch (auditLevel)
            {
                // Host None is reported to SDK callers as Unknown, not as a separate value.
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.None:
                    return AuditLevel.Unknown;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Debug:
                    return AuditLevel.Debug;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Service:
                    return AuditLevel.Service;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Diagnostics:
                    return AuditLevel.Diagnostics;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Performance:
                    return AuditLevel.Performance;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Expert:
                    return AuditLevel.Expert;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Advanced:
                    return AuditLevel.Advanced;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Normal:
                    return AuditLevel.Normal;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Message:
                    return AuditLevel.Message;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Warning:
                    return AuditLevel.Warning;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Error:
                    return AuditLevel.Error;
                case Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Abort:
                    return AuditLevel.Abort;
                // Any host audit level not among the twelve levels above reaches this branch.
                default:
                    throw new ArgumentOutOfRangeException("auditLevel");
            }
        }
    }
}
