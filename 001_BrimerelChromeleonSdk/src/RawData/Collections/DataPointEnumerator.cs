/*
 * Walks an underlying sequence of raw data points and hands each one out as an SDK IDataPoint.
 * Moving, resetting and disposing go straight to the wrapped enumerator, so this one shares its
 * position and lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.RawData.Collections
{
	internal class DataPointEnumerator : IEnumerator<IDataPoint>
	{
		private readonly IEnumerator<Dionex.Chromeleon.RawData.DataPoint> m_Adaptee;

		public DataPointEnumerator(IEnumerator<Dionex.Chromeleon.RawData.DataPoint> adaptee)
		{
			m_Adaptee = adaptee;
		}

		public IDataPoint Current => m_Adaptee.Current.GetSdkWrapper();

		public void Dispose()
		{
			m_Adaptee.Dispose();
		}

		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			return m_Adaptee.MoveNext();
		}

		public void Reset()
		{
			m_Adaptee.Reset();
		}
	}
}
