namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
    /// <summary>
    /// One plug-in data block.
    /// </summary>
    public interface IPlugInDataBlock
    {
        byte[] BinaryData { get; }
        PlugInDataBlockId Id { get; }
        IFormattedPlugInData FormattedData { get; }
    }
}
