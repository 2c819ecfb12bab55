/*
 * Describes a recorded signal: its data point count, time and signal axes, minimum and maximum
 * step, channel name and label, flags for finished, evaluated, continuous and virtual state, plus
 * audit level, detector device, driver, user and creating version.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface ISignalMetadata
    {
        int DataPointCount { get; }

        IAxis TimeAxis { get; }

        double StepMin { get; }

        double StepMax { get; }

        IAxis SignalAxis { get; }

        string ChannelName { get; }

        string Label { get; }

        bool IsFinished { get; }

        bool IsEvaluated { get; }

        bool IsContinuous { get; }

        bool IsVirtualChannel { get; }

        [Obsolete("This property is obsolete.")] bool IsOnlineExtract { get; }
        
        AuditLevel Level { get; }

        string DetectorDevice { get; }

        string DriverId { get; }

        string User { get; }

        Version CreationVersion { get; }
    }
}
