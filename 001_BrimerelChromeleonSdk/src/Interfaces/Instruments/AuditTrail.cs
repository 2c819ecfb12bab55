using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// The numbers are explicit and Unknown is zero, the value of an unset field; code comparing
    /// levels numerically relies on this order, so do not renumber.
    /// </summary>
    public enum AuditLevel
    {
        Unknown = 0,

        Debug = 1,

        Service = 2,
        
        Diagnostics = 3,
        
        Performance = 4,
        
        Expert = 5,
        
        Advanced = 6,
        
        Normal = 7,
        
        Message = 8,
        
        Warning = 9,
        
        Error = 10,
        
        Abort = 11,
    }

    /// <summary>
    /// Numbers are explicit and UnknownEnumValue is zero, the value of an unset field; give new
    /// members fresh numbers so existing values keep their meaning.
    /// </summary>
    public enum AuditTrailMessageCategory
    {
        /// <summary>Default value for this enumeration.</summary>
        UnknownEnumValue = 0,
        
        /// <summary>All other Messages.</summary>
        Information = 1,

        /// <summary>A warning.</summary>
        Warning = 2,
        
        /// <summary>Not recoverable error.</summary>
        Error = 3,
        
        /// <summary>Error which may destroy components.</summary>
        AbortError = 4,
        
        /// <summary>Command.</summary>
        Command = 5,
        
        /// <summary>Commands send to a device.</summary>
        Protocol = 6,
        
        /// <summary>Variable messages, do not use.</summary>
        Message = 7,
        
        /// <summary>Messages triggered by MIO controller logic.</summary>
        Triggered = 8,
        
        /// <summary>Commands triggered by MIO controller logic.</summary>
        TriggeredCommand = 9,
        
        /// <summary>Commands executed manually.</summary>
        ManualCommand = 10,
        
        /// <summary>Device Log marks.</summary>
        DeviceLog = 11,
        
        /// <summary>User specified Log marks.</summary>
        UserLog = 12,
        
        /// <summary>Preconditions log marks for MIO controller logic.</summary>
        PreconditionLog = 13,
        
        /// <summary>Post Acquisition Step marks.</summary>
        PostAcquisitionStep = 14,
        
        /// <summary>Indicates whether a conditional clause evaluated true.</summary>
        ConditionalClause = 15,
        
        /// <summary>Injection start marks.</summary>
        InjectionStart = 16,
        
        /// <summary>Injection end marks.</summary>
        InjectionEnd = 17,
        
        /// <summary>Method start marks.</summary>
        MethodStart = 18,
        
        /// <summary>Method end marks.</summary>
        MethodEnd = 19,
        
        /// <summary>Wake-up method start marks.</summary>
        WakeUpStart = 20,
        
        /// <summary>Wake-up method end marks.</summary>
        WakeUpEnd = 21,
        
        /// <summary>Start-up method start marks.</summary>
        StartupStart = 22,
        
        /// <summary>Start-up method end marks.</summary>
        StartupEnd = 23,
        
        /// <summary>Shutdown method start marks.</summary>
        ShutdownStart = 24,
        
        /// <summary>Shutdown method end marks.</summary>
        ShutdownEnd = 25,
        
        /// <summary>Standby method start marks.</summary>
        StandbyStart = 26,
        
        /// <summary>Standby method end marks.</summary>
        StandbyEnd = 27,
        
        /// <summary>Sequence start marks.</summary>
        SequenceStart = 28,

        /// <summary>Sequence end marks.</summary>
        SequenceEnd = 29,

        /// <summary>Queue start marks.</summary>
        QueueStart = 30,
        
        /// <summary>Queue end marks.</summary>
        QueueEnd = 31,

        /// <summary>
        /// Values 32 to 38 form the Sst group; 45 belongs with them, though it is spelled SSTResult
        /// and comes after the tray entries.
        /// </summary>
        SstResultFailed = 32,

        SstResultPassed = 33,

        SstResultNaToFailed = 34,
        
        SstResultNaToPassed = 35,

        SstResultNotExecuted = 36,

        SstInformation = 37,

        SstAbort = 38,
        
        /// <summary>Macro replacement log marks.</summary>
        MacroReplacement = 39,

        /// <summary>Manual acquisition start marks.</summary>
        ManualAcquisitionStart = 40,

        /// <summary>Manual acquisition end marks.</summary>
        ManualAcquisitionEnd = 41,

        /// <summary>Injection tray type log.</summary>
        InjectionTrayDescription = 42,

        /// <summary>Fraction tray type log.</summary>
        FractionTrayDescription = 43,

        /// <summary>Fraction tube information.</summary>
        FractionTubeInformation = 44,

        /// <summary>
        /// The uppercase SST differs from the Sst prefix of 32 to 38; match on values, not on a
        /// name prefix.
        /// </summary>
        SSTResultNoTestToExecute = 45,

        /// <summary>
        /// Diagnostics
        /// </summary>
        Diagnostics = 46
    }

    /// <summary>
    /// One audit trail entry; GradientDuration and RetentionTime are nullable and may be absent
    /// from an entry.
    /// </summary>
    public interface IAuditTrailMessage
    {
        string PropertyName { get; }

        string PropertyValue { get; }

        string PropertyUnit { get; }

        string GradientEndValue { get; }

        double? GradientDuration { get; }

        /// <summary>
        /// Time carries an offset, unlike RetentionTime, which is a plain double.
        /// </summary>
        DateTimeOffset Time { get; }

        double? RetentionTime { get; }

        AuditLevel Level { get; }

        string Message { get; }

        bool IsOverlapped { get; }

        AuditTrailMessageCategory Category { get; }

        string Device { get; }

        string Id { get; }
    }
}
