/*
 * Declares read-only metadata of mass spectrometry raw data: time, scan and signal axes, step
 * bounds, finished and time-continuity flags, detector identification and structured spectrum
 * metadata items.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

    /// <summary>
    /// The metadata of mass spectrometry raw data.
    /// </summary>
    public interface IMsRawMetadata
    {
        bool IsTimeContinuous { get; }
        IAxis TimeAxis { get; }
        double StepMin { get; }
        double StepMax { get; }
        IAxis ScanAxis { get; }
        IAxis SignalAxis { get; }
        string Name { get; }
        bool IsFinished { get; }
        DetectorType DetectorType { get; }
        string DetectorDevice { get; }
        string DetectorSerialNumber { get; }
        string DriverId { get; }
        /// <summary>
        /// An enumerable, not a list, so it offers neither a count nor index access.
        /// </summary>
        IEnumerable<IMetadataItem> StructuredSpectrumMetadata { get; }
    }
}
