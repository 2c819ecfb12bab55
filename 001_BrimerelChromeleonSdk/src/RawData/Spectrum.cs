/*
 * Adapts an underlying spectrum to the SDK spectrum interface and also lets callers treat it as a
 * list of data points. Scalar properties are forwarded from the adaptee on every read. The axis,
 * metadata and point-list wrappers are built on first access and kept in fields for later calls.
 * Count, the index searches, indexing and enumeration all go through the single point-list
 * wrapper.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;
using Brimerel.Chromeleon.Sdk.RawData.Collections;

namespace Brimerel.Chromeleon.Sdk.RawData
{
	internal class Spectrum : AdapterItem<Dionex.Chromeleon.RawData.ISpectrum>, Interfaces.RawData.ISpectrum, IDataPointList, IEnumerable<IDataPoint>
	{
		private Axis m_ScanAxisAdapter;

		private Axis m_SignalAxisAdapter;

		private DataPointList m_DataPointListAdapter;

		private AdditionalMetadata m_AdditionalMetadata;

		public Spectrum(Dionex.Chromeleon.RawData.ISpectrum adaptee)
			: base(adaptee)
		{
		}

		#region Private API

		private DataPointList DataPointListAdapter
		{
			// The spectrum adaptee itself is passed in as the point list, so this wrapper reads
			// the spectrum's own points.
			get { return m_DataPointListAdapter ?? (m_DataPointListAdapter = new DataPointList(Adaptee)); }
		}

		#endregion

		#region ISpectrum Members

		public IEnumerable<Interfaces.RawData.IMetadataItem> AdditionalMetadata
		{
			get
			{
				// Built from the adaptee's metadata on the first read; later reads return the same
				// wrapper.
				if (m_AdditionalMetadata == null)
				{
					m_AdditionalMetadata = new AdditionalMetadata(Adaptee.AdditionalMetadata);
				}
				return m_AdditionalMetadata;
			}
		}

		public double RetentionTime => Adaptee.RetentionTime;

		/// <summary>
		/// Each axis wrapper is created on first access and reused after that.
		/// </summary>
		public Interfaces.RawData.IAxis ScanAxis => m_ScanAxisAdapter ?? (m_ScanAxisAdapter = new Axis(Adaptee.ScanAxis));

		public Interfaces.RawData.IAxis SignalAxis => m_SignalAxisAdapter ?? (m_SignalAxisAdapter = new Axis(Adaptee.SignalAxis));

		public double? IntegrationTime => Adaptee.IntegrationTime;

		public double? ReferenceScanAxisValue => Adaptee.ReferenceScanAxisValue;

		public double? ReferenceBandwidth => Adaptee.ReferenceBandwidth;

		public string Comment => Adaptee.Comment;

		public int Count => DataPointListAdapter.Count;

		public int IndexAtOrAfter(double x)
		{
			return DataPointListAdapter.IndexAtOrAfter(x);
		}

		public int IndexAtOrBefore(double x)
		{
			return DataPointListAdapter.IndexAtOrBefore(x);
		}

		public Interfaces.RawData.IDataPoint this[int index] => DataPointListAdapter[index];

		#endregion

		#region IEnumerable<IDataPoint> Members

		public IEnumerator<Interfaces.RawData.IDataPoint> GetEnumerator()
		{
			return DataPointListAdapter.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return DataPointListAdapter.GetEnumerator();
		}

		#endregion
	}
}
