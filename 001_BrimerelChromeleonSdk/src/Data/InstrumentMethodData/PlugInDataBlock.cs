/*
 * Adapts a plug-in data block to the SDK's interface; the id and the formatted view are both built
 * once in the constructor from the same wrapped block, and binary data is read-only.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodData
{
	internal class PlugInDataBlock : AdapterItem<Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.IPlugInDataBlock>, Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData.IPlugInDataBlock
	{
		private readonly PlugInDataBlockId m_Id;
		private IFormattedPlugInData m_FormattedData;

		public PlugInDataBlock(Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.IPlugInDataBlock adaptee)
			: base(adaptee)
		{
			m_Id = new PlugInDataBlockId(adaptee.DataBlockId);
			// The wrapped block serves as its own formattable source, so FormattedData is set for
			// every instance.
			m_FormattedData = new FormattedPlugInData(adaptee);
		}

		public byte[] BinaryData
		{
			get { return Adaptee.BinaryData; }
		}

		public PlugInDataBlockId Id
		{
			get { return m_Id; }
		}

		public IFormattedPlugInData FormattedData
		{
			get { return m_FormattedData; }
		}
	}
}
