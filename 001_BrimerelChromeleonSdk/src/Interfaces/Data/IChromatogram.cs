namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using RawData;
  using RawData.Collections;

  /// <summary>
  ///   Defines the common methods and properties of a processed data file.
  /// </summary>
  public interface IChromatogram : IDataItem, IDisposable
  {
    /// <summary>
    ///   Gets the processed and raw data are stored here. Important: Data points are read-only.
    /// </summary>
    /// <value>A <see cref="IDataPointList" /> instance containing the <see cref="IDataPoint" />s of the chromatogram.</value>
    IDataPointList DataPoints { get; }

    /// <summary>
    ///   Gets the signal meta data. It's only containing Signal data. No raw data.
    /// </summary>
    /// <value>The <see cref="ISignalMetadata" /> of the chromatogram.</value>
    ISignalMetadata Metadata { get; }

    /// <summary>
    ///   Gets the injection associated with the chromatogram.
    /// </summary>
    /// <value>The <see cref="IInjection" /> instance associated with this chromatogram.</value>
    IInjection Injection { get; }

    /// <summary>
    ///   Exports the raw data points to an XML file.
    /// </summary>
    /// <param name="fileName">The path of the target file.</param>
    void ExportRawData(string fileName);
  }
}
