/*
 * A value-type SDK data point that holds a raw data point and reads X and Y from it. The second
 * constructor builds that raw point from the given coordinates.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

namespace Brimerel.Chromeleon.Sdk.RawData
{
	internal struct DataPoint : IDataPoint
	{
		private Dionex.Chromeleon.RawData.DataPoint m_DataPointAdapter;

		public DataPoint(Dionex.Chromeleon.RawData.DataPoint adaptee)
		{
			m_DataPointAdapter = adaptee;
		}

		public DataPoint(double x, double y)
		{
			m_DataPointAdapter = new Dionex.Chromeleon.RawData.DataPoint(x, y);
		}

		public double X => m_DataPointAdapter.X;

		public double Y => m_DataPointAdapter.Y;

	}
}
