using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Interface ISymbolList represents a list of symbols.
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	Count.
    /// 2.	Item.
    /// 3.	Contains.
    /// 4.	IndexOf.
    /// </remarks>
    /// <seealso cref="IReadOnlyList{ISymbol}" />
    public interface ISymbolList : IReadOnlyList<ISymbol>
    {
        /// <summary>
        /// Gets the item by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The child symbol with the specified name.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Child symbol doesn't exist.</exception>
        ISymbol this[string name] { get; }

        /// <summary>
        /// Gets the item at the specified zero-based index.
        /// </summary>
        /// <param name="index">The zero-based index.</param>
        /// <returns>The child symbol at this index.</returns>
        /// <exception cref="IndexOutOfRangeException">Index was outside the bounds of this list.</exception>
        ISymbol this[int index] { get; }

        /// <summary>
        /// Gets the number of child symbols.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The number of child symbols.</value>
        int Count { get; }

        /// <summary>
        /// Gets the index of the symbol in this symbol list.
        /// </summary>
        /// <param name="item">The symbol to search for.</param>
        /// <returns>The index of the symbol in this symbol list or -1 if not found.</returns>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        int IndexOf(ISymbol item);

        /// <summary>
        /// Gets a value indicating whether this symbol list contains this specified symbol.
        /// </summary>
        /// <param name="item">The symbol to search for.</param>
        /// <returns><see langword="true" /> when symbol is contained in this symbol list, <see langword="false" /> otherwise.</returns>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        bool Contains(ISymbol item);
    }
}
