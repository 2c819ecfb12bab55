using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a signal that is associated with an <see cref="IInjection"/> or if disconnected has no parent.
    /// </summary>
    public interface IChromatogram : IDataItem
    {
        /// <summary>
        /// Gets the data point list of the chromatogram.
        /// </summary>
        IDataPointList DataPoints { get; }

        /// <summary>
        /// Gets the metadata of the chromatogram
        /// </summary>
        ISignalMetadata Metadata { get; }

        /// <summary>
        /// Gets the injection to which this chromatogram belongs
        /// </summary>
        IInjection Injection { get; }

        /// <summary>
        /// Exports the raw data and metadata of this signal to a text file
        /// </summary>
        /// <param name="fileName">Name of the export file</param>
        /// <exception cref="System.InvalidOperationException"> if the data item was already deleted or completely disposed. </exception>
        /// <exception cref="System.UnauthorizedAccessException"> if the user has no privilege to read the file. </exception>
        /// <exception cref="System.ArgumentException"> if file name is invalid.</exception>
        /// <exception cref="System.IO.IOException"> if the export failed. </exception>
        void ExportRawData(string fileName);
    }
}
