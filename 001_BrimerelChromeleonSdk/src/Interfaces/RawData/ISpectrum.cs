/*
 * Declares a spectrum as a data point list taken at a retention time, with scan and signal axes,
 * optional integration time and reference values, a comment and extra metadata.
 */
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface ISpectrum : IDataPointList
    {
        IEnumerable<IMetadataItem> AdditionalMetadata { get; }

        double RetentionTime { get; }

        IAxis ScanAxis { get; }

        IAxis SignalAxis { get; }

        double? IntegrationTime { get; }

        double? ReferenceScanAxisValue { get; }

        double? ReferenceBandwidth { get; }

        string Comment { get; }
    }
}
