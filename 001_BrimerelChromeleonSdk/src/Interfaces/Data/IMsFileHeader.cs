/*
 * Declares read-only header values of mass spectrometry raw data: detector presence, filters,
 * retention times, first and last spectrum numbers, time and mass ranges, intensity maxima,
 * instrument identification and channel labels. MsToleranceUnits names the three units a tolerance
 * can be given in.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

    /// <summary>
    /// The header of a mass spectrometry raw file.
    /// </summary>
    public interface IMsFileHeader
    {
        bool HasMsDetector { get; }
        IReadOnlyList<string> AutoFilters { get; }
        IReadOnlyList<double> RetentionTimes { get; }
        /// <summary>
        /// FirstSpectrum and LastSpectrum are integers, unlike the time and mass bounds, which are
        /// doubles.
        /// </summary>
        int FirstSpectrum { get; }
        int LastSpectrum { get; }
        double StartTime { get; }
        double EndTime { get; }
        double LowMass { get; }
        double HighMass { get; }
        double MassResolution { get; }
        double ExpectedRuntime { get; }
        double MaxIntegratedIntensity { get; }
        int MaxIntensity { get; }
        MsToleranceUnits ToleranceUnit { get; }
        string Name { get; }
        string Model { get; }
        string SerialNumber { get; }
        string SoftwareVersion { get; }
        string HardwareVersion { get; }
        IReadOnlyList<string> ChannelLabels { get; }
    }

    /// <summary>
    /// The unit of a mass tolerance.
    /// </summary>
    public enum MsToleranceUnits
    {
        AtomicMassUnits,
        MilliMassUnits,
        PartsPerMillion
    }
}
