/*
 * Declares a read-only symbol list indexable by symbol name.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface ISymbolList : IReadOnlyList<ISymbol>
    {
        new ISymbol this[string name] { get; }
    }
}
