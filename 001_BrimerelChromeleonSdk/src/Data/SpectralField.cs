using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;
using chromPort = Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.RawData;
using Brimerel.Chromeleon.Sdk.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The internally declared <see cref="ISpectralField"/> adapter class.
  /// </summary>
  internal class SpectralField : DataItem<chromPort.ISpectralField>, ISpectralField
  {
    /// <summary>
    /// Built lazily by Metadata and cleared by ResetAdapters, so the next read after a reset wraps
    /// the adaptee's metadata again.
    /// </summary>
    private SpectralFieldMetadata m_MetadataAdapter;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectralField"/> class.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    public SpectralField(chromPort.ISpectralField adaptee)
    {
      Initialize(adaptee);
    }

    /// <summary>
    /// Dispose of the resources (other than memory) used by the implementation
    /// of <see cref="IDataItem"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method implements the <see cref="IDisposable"/> pattern
    /// and can be called to reset the adapter.
    /// Overriding implementations should always call this base implementation.
    /// </para>
    /// </remarks>
    ///
    protected override void ResetAdapters()
    {
      // The base reset runs first, then the local cache is dropped; overriding classes are
      // expected to call this as well.
      base.ResetAdapters();
      m_MetadataAdapter = null;
    }

    #region ISpectralField

    /// <summary>
    /// Gets the <see cref="ISpectralFieldMetadata"/> of this spectral field.
    /// </summary>
    /// <value>The metadata.</value>
    public ISpectralFieldMetadata Metadata
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        // Check and create run under the instance lock taken by Synchronized, so only one metadata
        // adapter is built per reset.
        if (m_MetadataAdapter == null)
        {
          m_MetadataAdapter = new SpectralFieldMetadata(Adaptee.Metadata);
        }
        return m_MetadataAdapter;
      }
    }

    ///<summary>
    /// Gets the <b>RetentionTime</b> of the <see cref="ISpectrum">spectra</see> in the stream
    /// of spectra.
    ///</summary>
    public IEnumerable<double> RetentionTimes
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        // Returns the adaptee's sequence itself, so callers enumerate it outside this object's
        // lock.
        return Adaptee.RetentionTimes;
      }
    }

    /// <summary>
    /// Exports to this <see cref="ISpectralField"/> as an ASCII file.
    /// </summary>
    /// <param name="fileName">Full path name at which to create an ASCII file
    ///  for this <see cref="ISpectralField"/>.</param>
    public void ExportRawData(string fileName)
    {
      // Export needs the owning injection; a field whose parent is not an injection cannot be
      // exported and is reported as an internal error.
      var cmInjection = Adaptee.Parent as chromPort.IInjection;
      if (cmInjection == null)
      {
        throw new SdkException(Resources.InternalError);
      }
      // The export call is handed to PerformExportAction as a delegate, so the file is written
      // only when that helper invokes it.
      RawDataExtensions.PerformExportAction(
        () => Dionex.Chromeleon.Functionality.Exporting.RawDataTextExport.
                 ExportSpectralFieldToFile(cmInjection, Adaptee.Name, fileName));
    }

    #endregion
    #region  IReadOnlyList<ISpectrum> Members

    /// <summary>
    /// Gets the number of elements contained in the <see cref="ISpectralField"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Implementing IReadOnlyList<> interface.")]
    public int Count
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        // Count and the indexer both read SpectralFieldReader, so valid indexes run from 0 to
        // Count - 1.
        return Adaptee.SpectralFieldReader.Count;
      }
    }

    /// <summary>
    /// Gets the spectrum at the specified zero-based index in the spectrum stream.
    /// </summary>
    /// <param name="index">The zero-based index of the spectrum to get.</param>
    /// <returns>The ISpectrum at <paramref name="index"/></returns>
    public ISpectrum this[int index]
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        // Each read wraps the spectrum again with GetSdkWrapper, so two reads of one index may
        // give different wrapper objects.
        return Adaptee.SpectralFieldReader[index].GetSdkWrapper();
      }
    }

    /// <summary>
    /// Gets the index of the spectrum at or just before <paramref name="time"/>.
    /// </summary>  
    /// <param name="time">The time for which the index is desired.</param>
    /// <returns>
    /// If time is within time range of this spectral field and not equal
    /// to a spectrum time in the array, the index of the largest spectrum
    /// time less than <paramref name="time"/>.  If time is within this
    /// measurement <see cref="USignal.StartTime"/> and this <see cref="USignal.EndTime"/>
    /// and matches a spectrum time in the array, the index of the spectrum time == time. 
    ///  If time is greater than this <see cref="USignal.EndTime"/>,
    ///  this <see cref="SpectralField.Count"/> - 1. 
    /// If time is less than 
    /// this <see cref="USignal.StartTime"/>, 0. 
    /// </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public int IndexAtOrBefore(double time)
    {
      return Adaptee.SpectralFieldReader.IndexAtOrBefore(time);
    }

    /// <summary>
    /// Gets the index of the spectrum closest to or just after <paramref name="time"/>.
    /// </summary>  
    /// <param name="time">The time for which the index is desired.</param>
    /// <returns>
    ///If <paramref name="time"/> is within time range of this spectral field and
    ///not equal to a spectrum time in the array, the index of the closest spectrum
    ///time greater than <paramref name="time"/>. If <paramref name="time"/> is within this
    ///<see cref="USignal.StartTime"/> and this <see cref="USignal.EndTime"/>
    ///and matches a spectrum time in the array, the index of the spectrum time == time.
    /// If time is greater than this <see cref="USignal.EndTime"/>, this <see cref="SpectralField.Count"/> - 1 </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public int IndexAtOrAfter(double time)
    {
      return Adaptee.SpectralFieldReader.IndexAtOrAfter(time);
    }

    /// <summary>
    /// Gets an <see cref="ISpectrum"/> that is a linear interpolation of the spectrum at and
    /// just before and at and just after <paramref name="time"/> at each wavelength.
    /// </summary>  
    /// <param name="time">The time for which the index is desired.</param>
    /// <returns>An <see cref="ISpectrum"/>.  If there is a spectrum in this <see cref="ISpectralField"/>
    /// with <see cref="ISpectrum.RetentionTime">RetentionTime</see> == <paramref name="time"/>,
    /// the method returns that spectrum.  If <paramref name="time"/> is zero, the method
    /// returns the first spectrum.  If <paramref name="time"/> is greater than the
    /// time of the last spectrum, the method returns the last spectrum.  Otherwise the
    ///method returns an <see cref="ISpectrum"/> that is a linear interpolation of the spectrum
    /// at and just before and at and just after <paramref name="time"/> at each wavelength.
    /// If all the values for one spectrum are equal to one of the two UnitStatusSpecial 
    /// special values (<see cref="EnumUnitStatusSpecial.Undefined"/> or <see cref="EnumUnitStatusSpecial.Overrange"/>)
    /// then the interpolated spectrum has all its intensities set to the equal value.  
    /// Otherwise, if all the ones defined for the two input spectra are equal to one of 
    /// these two special values, the values in the interpolated output spectrum are set 
    /// to the one corresponding to the closest input spectrum. Otherwise, if some but not 
    /// all of the two input spectra values have one of these two special values, the 
    /// corresponding interpolated value in the output spectrum is set to "Overrange", 
    /// altered based on the usual rules for handling infinity. </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public ISpectrum InterpolateSpectrum(double time)
    {
      return Adaptee.SpectralFieldReader.InterpolateSpectrum(time).GetSdkWrapper();
    }

    /// <summary>
    /// Not synchronized and lazy: the reader is queried only as the result is enumerated, one index
    /// at a time, outside the instance lock.
    /// </summary>
    IEnumerable<ISpectrum> ISpectralField.GetSpectra(IEnumerable<int> indexes)
    {
      return indexes.Select(index => Adaptee.SpectralFieldReader[index]).
        Select(adaptee => adaptee.GetSdkWrapper());
    }

    #endregion
    #region  IEnumerable<ISpectrum> Members

    /// <summary>
    /// Returns an enumerator that iterates through the <see cref="ISpectrum"/> spectral data
    /// in <see cref="chromPort.ISpectralField"/> object.
    /// </summary>
    /// <returns>
    /// An <see cref="IEnumerator{T}"/> object that can be used to iterate through the <see cref="ISpectrum"/> spectral data
    /// in <see cref="chromPort.ISpectralField"/> object.
    /// </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public IEnumerator<ISpectrum> GetEnumerator()
    {
      // The lock covers only creating the enumerator; iterating it later runs outside this
      // object's lock.
      return new SpectrumEnumerator(Adaptee.SpectralFieldReader.GetEnumerator());
    }

    #endregion
    #region  IEnumerable Members

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the <see cref="ISpectrum"/> spectral data
    /// in <see cref="chromPort.ISpectralField"/> object.
    /// </returns>
    /// <filterpriority>2</filterpriority>
    [MethodImpl(MethodImplOptions.Synchronized)]
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
