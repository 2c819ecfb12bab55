using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Represents a spectrum derived from measurement data.
	/// A reference spectrum is a source spectrum whose composition is much greater than that of all other source spectra.
	/// </summary>
	internal class ReferenceSpectrum : DataItem<Dionex.Chromeleon.Data.IReferenceSpectrum>, Interfaces.Data.IReferenceSpectrum
	{
		private Sdk.RawData.Axis m_ScanAxisAdapter;
		private Sdk.RawData.Axis m_SignalAxisAdapter;
		private Sdk.RawData.Collections.DataPointList m_DataPointListAdapter;
		private Sdk.RawData.Collections.AdditionalMetadata m_AdditionalMetadata;

		public ReferenceSpectrum(Dionex.Chromeleon.Data.IReferenceSpectrum adaptee)
		{
			Initialize(adaptee);
		}

		/// <summary>
		/// Drops the cached axis, data point and metadata adapters so the next access rebuilds them
		/// from the current adaptee instead of returning wrappers built on a previous one.
		/// </summary>
		protected override void ResetAdapters()
		{
			base.ResetAdapters();
			m_ScanAxisAdapter = null;
			m_SignalAxisAdapter = null;
			m_DataPointListAdapter = null;
			m_AdditionalMetadata = null;
		}

		#region Lists

		/// <summary>
		/// Built on first use and cached until ResetAdapters. Count, the index lookups, the indexer
		/// and both enumerators all go through this one instance.
		/// </summary>
		private Sdk.RawData.Collections.DataPointList DataPointListAdapter
		{
			get
			{
				if (m_DataPointListAdapter == null)
				{
					// The list wraps the whole adaptee, not just its points, so it reads whatever
					// data the adaptee holds when it is queried.
					m_DataPointListAdapter = new Sdk.RawData.Collections.DataPointList(Adaptee);
				}
				return m_DataPointListAdapter;
			}
		}

		#endregion Lists

		#region Copied from Chromeleon.ISelfContainedSpectrum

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

		#endregion Copied from Chromeleon.ISelfContainedSpectrum

		#region Copied from Chromeleon.ISpectrum

		/// <summary>
		/// Gets a collections of pairs of names and values.
		/// </summary>
		public IEnumerable<IMetadataItem> AdditionalMetadata
		{
			get
			{
				if (m_AdditionalMetadata == null)
				{
					// Wrapped once on first read and then cached. ResetAdapters clears this
					// field, so after a reset the next read wraps the current adaptee's metadata.
					m_AdditionalMetadata = new Sdk.RawData.Collections.AdditionalMetadata(Adaptee.AdditionalMetadata);
				}
				return m_AdditionalMetadata;
			}
		}

		/// <summary>
		/// Gets the comment.
		/// </summary>
		public string Comment
		{
			get { return Adaptee.Comment; }
		}

		/// <summary>
		/// Gets the time in seconds that the detector observes a spectrum.
		/// <value><c>null</c> for unknown.</value>
		/// </summary>
		public double? IntegrationTime
		{
			// Passed through unchanged, so null still means unknown.
			get { return Adaptee.IntegrationTime; }
		}

		/// <summary>
		/// Gets the bandwidth of the reference measurement of a spectral measurement.
		/// </summary>
		/// <value>
		/// The bandwidth expressed in nanometres.
		/// <c>null</c> if the spectrum contains no reference measurement,
		/// <c>double.NaN</c> if the bandwidth is unknown.
		/// </value>
		public double? ReferenceBandwidth
		{
			// Passed through unchanged. Callers must tell null (no reference measurement) apart
			// from NaN (unknown bandwidth).
			get { return Adaptee.ReferenceBandwidth; }
		}

		/// <summary>
		/// Gets the reference scan axis value.
		/// </summary>
		/// <value>The reference scan axis value if present, else <c>null</c>.</value>
		public double? ReferenceScanAxisValue
		{
			get { return Adaptee.ReferenceScanAxisValue; }
		}

		/// <summary>
		/// Gets the retention time at which the spectrum was created.
		/// </summary>
		/// <value>The retention time in minutes.</value>
		public double RetentionTime
		{
			get { return Adaptee.RetentionTime; }
		}

		/// <summary>
		/// Gets the scan axis.
		/// </summary>
		public IAxis ScanAxis
		{
			get
			{
				if (m_ScanAxisAdapter == null)
				{
					// Created once per adapter lifetime, so repeated reads return the same IAxis
					// instance until ResetAdapters clears it.
					m_ScanAxisAdapter = new Sdk.RawData.Axis(Adaptee.ScanAxis);
				}
				return m_ScanAxisAdapter;
			}
		}

		/// <summary>
		/// Gets the signal axis.
		/// </summary>
		public IAxis SignalAxis
		{
			get
			{
				if (m_SignalAxisAdapter == null)
				{
					// Cached the same way as the scan axis, and cleared by the same reset.
					m_SignalAxisAdapter = new Sdk.RawData.Axis(Adaptee.SignalAxis);
				}
				return m_SignalAxisAdapter;
			}
		}

		#endregion Copied from Chromeleon.ISpectrum

		#region Copied from IDataPointList

		/// <summary>
		/// Gets the number of data points in the list.
		/// </summary>
		/// <value>The number of points.</value>
		public int Count
		{
			get { return DataPointListAdapter.Count; }
		}

		/// <summary>
		/// Determines the list index at or after a given position of the independent axis.
		/// </summary>
		/// <param name="x">The position in <see cref="P:Sdk.RawData.ISpectrum.ScanAxis"/>.</param>
		/// <returns>The index of the data point on or after <paramref name="x"/>.</returns>
		public int IndexAtOrAfter(double x)
		{
			// Lookup is along the scan axis, so x uses the scan axis unit.
			return DataPointListAdapter.IndexAtOrAfter(x);
		}

		/// <summary>
		/// Determines the list index at or before a given position of the independent axis.
		/// </summary>
		/// <param name="x">The position in <see cref="P:Sdk.RawData.ISpectrum.ScanAxis"/>.</param>
		/// <returns>The index of the data point on or before <paramref name="x"/>.</returns>
		public int IndexAtOrBefore(double x)
		{
			return DataPointListAdapter.IndexAtOrBefore(x);
		}

		/// <summary>
		/// Gets the data point at position <paramref name="index"/> of the list.
		/// </summary>
		/// <param name="index">The index based on zero.</param>
		/// <returns>
		/// A data point.
		/// </returns>
		/// <exception cref="T:System.ArgumentOutOfRangeException">Index out of range.</exception>
		public IDataPoint this[int index]
		{
			get { return DataPointListAdapter[index]; }
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<IDataPoint> GetEnumerator()
		{
			return DataPointListAdapter.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator shares the generic one's source, so both walk the same
			// points in the same order.
			return DataPointListAdapter.GetEnumerator();
		}

		#endregion Copied from IDataPointList
	}
}
