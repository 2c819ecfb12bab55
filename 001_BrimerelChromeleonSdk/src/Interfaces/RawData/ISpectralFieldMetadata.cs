/*
 * Describes a spectral field by its time, scan and signal axes, step limits, name and finished
 * flag, its detector type, device, serial number and driver, and structured spectrum metadata.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface ISpectralFieldMetadata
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

        IEnumerable<IMetadataItem> StructuredSpectrumMetadata { get; }
    }
}
