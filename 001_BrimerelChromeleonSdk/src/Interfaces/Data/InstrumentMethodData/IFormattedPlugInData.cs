namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
    /// <summary>
    /// A plug-in data block in readable form.
    /// </summary>
    public interface IFormattedPlugInData
    {
        string TypeLongDisplayName { get; }
        string TypeShortDisplayName { get; }
        string FormattedXmlData { get; }
    }
}
