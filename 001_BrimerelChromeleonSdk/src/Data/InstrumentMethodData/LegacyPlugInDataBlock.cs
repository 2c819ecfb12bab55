/*
 * Adapts a binary plug-in data block, with an optional formattable block, to the SDK's plug-in
 * data block interface. The id combines the driver id with the block's own id minus its driver
 * prefix, binary data reads and writes through to the wrapped block, and FormattedData is null
 * whenever no formattable block is set.
 */
using System.Linq;
using System.Xml.Linq;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodData
{
	internal class LegacyPlugInDataBlock : AdapterItem<IMethodDataBlock>, Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData.IPlugInDataBlock
	{
		private PlugInDataBlockId m_Id;
		private FormattedPlugInData m_FormattedData;

		public LegacyPlugInDataBlock(IPlugInBinaryDataBlock adaptee, IFormattableMethodDataBlock formattableDataBlock, string driverId)
			: base(adaptee)
		{
			FormattableMethodDataBlock = formattableDataBlock;
			// The block id is stored without its driver prefix, because the driver id is kept as a
			// separate part of the id.
			m_Id = new PlugInDataBlockId(driverId, null, StripDriverId(adaptee.ID, driverId));

			if (formattableDataBlock != null)
			{
				m_FormattedData = new FormattedPlugInData(formattableDataBlock);
			}
		}

		public IFormattableMethodDataBlock FormattableMethodDataBlock
		{
			get
			{
				return m_FormattedData != null ? m_FormattedData.Adaptee : null;
			}
			// Assigning null clears FormattedData, and any other value replaces it with a new
			// wrapper, so the getter returns the block that was last assigned.
			set
			{
				if (value == null)
				{
					m_FormattedData = null;
					return;
				}

				m_FormattedData = new FormattedPlugInData(value);
			}
		}

		public byte[] BinaryData
		{
			get { return TypedAdaptee.Data; }
			set { TypedAdaptee.Data = value; }
		}

		public PlugInDataBlockId Id
		{
			get { return m_Id; }
		}

		public IFormattedPlugInData FormattedData
		{
			get { return m_FormattedData; }
		}

		private IPlugInBinaryDataBlock TypedAdaptee
		{
			get { return Adaptee as IPlugInBinaryDataBlock; }
		}

		/// <summary>
		/// Strips the driver from a given item id. 
		/// </summary>
		/// <param name="dataItemId">The item id to process.</param>
		/// <param name="driverId">The driver id.</param>
		/// <returns>Returns the Item Id withot the driver id.</returns>
		private static string StripDriverId(string dataItemId, string driverId)
		{
			// The dot is part of the match: with driver "Pump", "Pump.Flow" becomes "Flow"
			// (Remove(0, 5)), while "PumpX.Flow" and "Pump" stay unchanged.
			if (dataItemId.StartsWith(driverId + '.'))
			{
				return dataItemId.Remove(0, driverId.Length + 1);
			}

			return dataItemId;
		}
	}
}
