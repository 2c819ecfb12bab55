/*
 * Wraps a library spectrum data item as an SDK spectrum. Most properties read straight through to
 * the adaptee on each access, and only Title can be set, through SetPropertyValue. The scan axis,
 * signal axis, point list and additional metadata are wrapped lazily on first access and cached in
 * fields. ResetAdapters clears those caches along with the base adapters.
 */
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sdk.RawData;
using Axis = Brimerel.Chromeleon.Sdk.RawData.Axis;
using Brimerel.Chromeleon.Sdk.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The class is itself the spectrum's point list: Count, the indexer, the two index searches and
  /// enumeration all forward to one cached DataPointList.
  /// </summary>
  internal class LibrarySpectrum : DataItem<Dionex.Chromeleon.Data.ILibrarySpectrum>, Interfaces.Data.ILibrarySpectrum, Interfaces.Data.ISelfContainedSpectrum, ISpectrum
  {
    #region Member variables
    
    /// <summary>
    /// Cached wrappers, null until first read and again after ResetAdapters; each is built from the
    /// adaptee as it is at that moment.
    /// </summary>
    Axis m_ScanAxisAdapter;
    Axis m_SignalAxisAdapter;
    DataPointList m_DataPointListAdapter;
    AdditionalMetadata m_AdditionalMetadata;

    #endregion

    #region Constructors and Destructor

    public LibrarySpectrum(Dionex.Chromeleon.Data.ILibrarySpectrum adaptee)
    {
      Initialize(adaptee);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// This method explicitly removes references to all adaptees wrapped by the SDK wrapper.<para />
    /// NOTE: This method should ONLY be called by the data vault.  If it happens at any other time then
    /// the opaque wrappers will contain a null Adaptee and will throw a null reference exception when members are evaluated.
    /// </summary>
    protected override void ResetAdapters()
    {
      base.ResetAdapters();

      // Clearing these makes the axes, point list and metadata rebuild from the current adaptee on
      // next access.
      m_ScanAxisAdapter = null;
      m_SignalAxisAdapter = null;
      m_DataPointListAdapter = null;
      m_AdditionalMetadata = null;
    }

    #endregion Protected Methods

    #region Private Members

    /// <summary>
    /// Builds the point list from the whole adaptee rather than from either axis, so every
    /// point-list member shares this one instance until it is reset.
    /// </summary>
    private DataPointList DataPointListAdapter
    {
      get
      {
        if (m_DataPointListAdapter == null)
        {
          m_DataPointListAdapter = new DataPointList(Adaptee);
        }
        return m_DataPointListAdapter;
      }
    }

    #endregion Private Members

    #region ILibrarySpectrum Members

    public string Title
    {
      get { return Adaptee.Title; }
      // The new value reaches the adaptee only through the lambda that SetPropertyValue is given;
      // all other members in this region are get-only.
      set { SetPropertyValue(value, () => Title, newValue => Adaptee.Title = newValue); }
    }

    public string DetectorDevice
    {
      get { return Adaptee.DetectorDevice; }
    }

    public double StepMax
    {
      get { return Adaptee.StepMax; }
    }

    public double StepMin
    {
      get { return Adaptee.StepMin; }
    }

    public string TimeUnit
    {
      get { return Adaptee.TimeUnit; }
    }

    #endregion ILibrarySpectrum Members

    #region ISpectrum Members

    /// <summary>
    /// Wraps the adaptee's metadata collection once; later reads return the same wrapper object,
    /// not a fresh snapshot.
    /// </summary>
    public IEnumerable<IMetadataItem> AdditionalMetadata
    {
      get
      {
        if (m_AdditionalMetadata == null)
        {
          m_AdditionalMetadata = new AdditionalMetadata(Adaptee.AdditionalMetadata);
        }
        return m_AdditionalMetadata;
      }
    }

    public string Comment
    {
      get { return Adaptee.Comment; }
    }

    public Nullable<double> IntegrationTime
    {
      get { return Adaptee.IntegrationTime; }
    }

    public Nullable<double> ReferenceBandwidth
    {
      get { return Adaptee.ReferenceBandwidth; }
    }

    public Nullable<double> ReferenceScanAxisValue
    {
      get { return Adaptee.ReferenceScanAxisValue; }
    }

    public double RetentionTime
    {
      get { return Adaptee.RetentionTime; }
    }

    /// <summary>
    /// Built on first read and then reused, so callers comparing ScanAxis by reference see the same
    /// object until the next reset; SignalAxis below follows the same pattern.
    /// </summary>
    public IAxis ScanAxis
    {
      get
      {
        if (m_ScanAxisAdapter == null)
        {
          m_ScanAxisAdapter = new Axis(Adaptee.ScanAxis);
        }
        return m_ScanAxisAdapter;
      }
    }

    public IAxis SignalAxis
    {
      get
      {
        if (m_SignalAxisAdapter == null)
        {
          m_SignalAxisAdapter = new Axis(Adaptee.SignalAxis);
        }
        return m_SignalAxisAdapter;
      }
    }

    #endregion ISpectrum Members

    #region IDataPointList Members

    public int Count
    {
      get { return DataPointListAdapter.Count; }
    }

    /// <summary>
    /// The lookup rule for x, whether exact match or nearest point on one side, is decided entirely
    /// by DataPointList.IndexAtOrAfter.
    /// </summary>
    public int IndexAtOrAfter(double x)
    {
      return DataPointListAdapter.IndexAtOrAfter(x);
    }

    public int IndexAtOrBefore(double x)
    {
      return DataPointListAdapter.IndexAtOrBefore(x);
    }

    public IDataPoint this[int index]
    {
      get { return DataPointListAdapter[index]; }
    }

    public IEnumerator<IDataPoint> GetEnumerator()
    {
      return DataPointListAdapter.GetEnumerator();
    }

    /// <summary>
    /// Returns the same enumerator source as the generic form, so both kinds of foreach visit the
    /// same points in the same order.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return DataPointListAdapter.GetEnumerator();
    }

    #endregion IDataPointList Members
  }
}
