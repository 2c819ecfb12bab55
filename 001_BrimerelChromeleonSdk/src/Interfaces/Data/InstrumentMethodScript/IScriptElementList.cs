namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// A list of script elements (the steps of a stage).
    /// </summary>
    public interface IScriptElementList
    {
    }
}
