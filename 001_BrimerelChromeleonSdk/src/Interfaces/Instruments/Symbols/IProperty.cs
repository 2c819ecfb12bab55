namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// A property symbol of an instrument.
    /// </summary>
    public interface IProperty : ISymbol
    {
    }
}
