namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
    using System.Collections.Generic;

    /// <summary>
    /// The plug-in data blocks of an instrument method.
    /// </summary>
    public interface IPlugInData : IEnumerable<IPlugInDataBlock>
    {
        IPlugInDataBlock FindData(PlugInDataBlockId blockId);
        IPlugInDataBlock SetData(PlugInDataBlockId blockId, byte[] binaryData);
        bool RemoveData(PlugInDataBlockId blockId);
    }
}
