/*
 * Declares one signal of an injection as a parent item: its owning injection, chromatogram, data
 * points and metadata, and export of its raw data to a named file.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;

    /// <summary>
    /// A signal (channel) of an injection.
    /// </summary>
    public interface ISignal : IParentItem
    {
        IInjection Injection { get; }
        IChromatogram Chromatogram { get; }
        IDataPointList DataPoints { get; }
        ISignalMetadata Metadata { get; }
        void ExportRawData(string fileName);
    }
}
