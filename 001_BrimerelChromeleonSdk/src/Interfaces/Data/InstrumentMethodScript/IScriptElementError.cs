namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// An error found in a script element.
    /// </summary>
    public interface IScriptElementError
    {
        IScriptElement ScriptElement { get; }
        ScriptElementErrorLocation Location { get; }
        string ErrorMessage { get; }
    }
}
