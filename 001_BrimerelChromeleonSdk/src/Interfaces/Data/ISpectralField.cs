/*
 * Declares the spectra of an injection over time as an enumerable with count and index access,
 * retention times, raw data export, time-to-index lookups and interpolation at a time.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

    /// <summary>
    /// The spectra of an injection over time.
    /// </summary>
    public interface ISpectralField : IDataItem, IEnumerable<ISpectrum>
    {
        ISpectralFieldMetadata Metadata { get; }
        IEnumerable<double> RetentionTimes { get; }
        void ExportRawData(string fileName);
        int Count { get; }
        ISpectrum this[int index] { get; }
        /// <summary>
        /// IndexAtOrBefore and IndexAtOrAfter map a time to a spectrum index from either side of
        /// that time.
        /// </summary>
        int IndexAtOrBefore(double time);
        int IndexAtOrAfter(double time);
        ISpectrum InterpolateSpectrum(double time);
        IEnumerable<ISpectrum> GetSpectra(IEnumerable<int> indexes);
    }
}
