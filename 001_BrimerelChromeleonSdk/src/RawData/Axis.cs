/*
 * Exposes an underlying raw-data axis through the SDK axis interface, forwarding its range,
 * quantity and unit from the wrapped object.
 */
using Dionex.Chromeleon.RawData;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.RawData
{
	internal class Axis : AdapterItem<IAxis>, Interfaces.RawData.IAxis
	{
		public Axis(IAxis adaptee) : base(adaptee)
		{
		}

		public double Max => Adaptee.Max;

		public double Min => Adaptee.Min;

		public string Quantity => Adaptee.Quantity;

		public string Unit => Adaptee.Unit;
	}
}
