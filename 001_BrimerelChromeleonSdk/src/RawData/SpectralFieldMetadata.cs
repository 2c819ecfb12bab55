/*
 * Presents spectral field metadata through the SDK interface, and MsRawMetadata reuses it for MS
 * raw metadata. Scalar properties read through to the wrapped object on each access, the time,
 * scan and signal axes are wrapped once and cached, and the detector type and structured metadata
 * items are converted through GetSdkWrapper.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.RawData
{
  /// <summary>
  /// Adapter class for interface Dionex.Chromeleon.RawData.ISpectralFieldMetadata
  /// </summary>
  internal class SpectralFieldMetadata : AdapterItem<Dionex.Chromeleon.RawData.ISpectralFieldMetadata>, ISpectralFieldMetadata
  {
    public SpectralFieldMetadata(Dionex.Chromeleon.RawData.ISpectralFieldMetadata adaptee)
      : base(adaptee)
    {
    }

    #region Private fields
    /// <summary>
    /// Each axis adapter is created on first access and kept, so repeated reads return the same
    /// Axis object.
    /// </summary>
    Axis m_TimeAxisAdapter;

    Axis m_ScanAxisAdapter;

    Axis m_SignalAxisAdapter;
    #endregion

    #region Implementation of ISpectralFieldMetadata

    public bool IsTimeContinuous => Adaptee.IsTimeContinuous;

    public IAxis TimeAxis => m_TimeAxisAdapter ?? (m_TimeAxisAdapter = new Axis(Adaptee.TimeAxis));

    public double StepMin => Adaptee.StepMin;

    public double StepMax => Adaptee.StepMax;

    public IAxis ScanAxis => m_ScanAxisAdapter ?? (m_ScanAxisAdapter = new Axis(Adaptee.ScanAxis));

    public IAxis SignalAxis => m_SignalAxisAdapter ?? (m_SignalAxisAdapter = new Axis(Adaptee.SignalAxis));

    public string Name => Adaptee.Name;

    public bool IsFinished => Adaptee.IsFinished;

    public DetectorType DetectorType => Adaptee.DetectorType.GetSdkWrapper();

    public string DetectorDevice => Adaptee.DetectorDevice;

    public string DetectorSerialNumber => Adaptee.DetectorSerialNumber;

    public string DriverId => Adaptee.DriverId;

    /// <summary>
    /// Lazy projection: every enumeration of the result re-reads the underlying collection and
    /// wraps each item anew.
    /// </summary>
    public IEnumerable<IMetadataItem> StructuredSpectrumMetadata => Adaptee.StructuredSpectrumMetadata.Select(cmMetaDataItem => cmMetaDataItem.GetSdkWrapper());
    #endregion
  }

  /// <summary>
  /// Adapter class for interface Dionex.Chromeleon.RawData.IMSRawMetadata
  /// </summary>
  internal class MsRawMetadata : SpectralFieldMetadata, IMsRawMetadata
  {
    /// <summary>
    /// Hands the MS metadata to the base constructor and adds no members, so every property behaves
    /// exactly as in SpectralFieldMetadata.
    /// </summary>
    public MsRawMetadata(Dionex.Chromeleon.RawData.IMSRawMetadata metadata)
      : base(metadata)
    {
    }
  }
}
