namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using System.Collections.Generic;

    /// <summary>
    /// An element of an instrument method script.
    /// </summary>
    public interface IScriptElement
    {
        IEnumerable<IScriptElement> Elements { get; }
        IScript Script { get; }
        void Remove();
        string DisplayName { get; }
        IScriptElement Parent { get; }
        IEnumerable<IScriptElementError> GetErrors();
    }
}
