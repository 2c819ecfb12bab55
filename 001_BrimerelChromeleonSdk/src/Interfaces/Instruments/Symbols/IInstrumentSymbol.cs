namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Represents an instrument symbol.
    /// </summary>
    public interface IInstrumentSymbol : ISymbol
    {
        /// <summary>
        /// Gets the instrument name.
        /// </summary>
        string InstrumentName { get; }
    }
}
