/*
 * Presents an underlying raw data point list as the SDK IDataPointList, passing the count and the
 * at-or-after and at-or-before index searches through unchanged. Indexed reads and enumeration
 * convert each raw point to an SDK point as it is read, rather than copying the list up front.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.RawData.Collections
{
	internal class DataPointList : AdapterItem<Dionex.Chromeleon.RawData.IDataPointList>, IDataPointList
	{
		public DataPointList(Dionex.Chromeleon.RawData.IDataPointList adaptee)
			: base(adaptee)
		{
		}

		#region IDataPointList Members

		public int Count
		{
			get { return Adaptee.Count; }
		}

		public int IndexAtOrAfter(double x)
		{
			return Adaptee.IndexAtOrAfter(x);
		}

		public int IndexAtOrBefore(double x)
		{
			return Adaptee.IndexAtOrBefore(x);
		}

		public IDataPoint this[int index] => Adaptee[index].GetSdkWrapper();

		#endregion IDataPointList Members

		#region IEnumerable<IDataPoint> Members

		public IEnumerator<IDataPoint> GetEnumerator()
		{
			// The cast selects the adaptee's typed enumerator, so DataPointEnumerator can convert
			// its raw DataPoint values one at a time.
			return new DataPointEnumerator(((IEnumerable<Dionex.Chromeleon.RawData.DataPoint>)Adaptee).GetEnumerator());
		}

		#endregion IEnumerable<IDataPoint> Members

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion IEnumerable Members
	}
}
