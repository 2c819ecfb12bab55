/*
 * Declares a struct symbol exposing default get and set properties.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IStruct : ISymbol
    {
        IProperty DefaultGetProperty { get; }

        IProperty DefaultSetProperty { get; }
    }
}
