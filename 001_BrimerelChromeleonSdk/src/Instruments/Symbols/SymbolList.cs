using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A class representing a client API ISymbolList object for a Chromeleon 7 client symbol list.
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	Count.
    /// 2.	Item.
    /// 3.	Contains.
    /// 4.	IndexOf.
    /// </remarks>
    /// <seealso cref="AdapterItem{T}" />
    /// <seealso cref="ISymbolList" />
    internal class SymbolList : AdapterItem<CmSymbols.ISymbolCollection>, ISymbolList
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolList" /> class.
        /// </summary>
        /// <param name="symbols">The symbol tree wrapper for this instance.</param>
        /// <param name="cmSymbolCollection">The Chromeleon client SDK symbol collection object.</param>
        public SymbolList(ClientSymbols symbols, CmSymbols.ISymbolCollection cmSymbolCollection) :
            base(cmSymbolCollection)
        {
            // All child lookups go through this tree, so its cache and service-level filter decide
            // what the list returns.
            Symbols = symbols;
        }

        #endregion Constructor

        #region Internal instrument symbols

        /// <summary>
        /// Gets the symbol tree wrapper for this instance.
        /// </summary>
        /// <value>The symbol tree.</value>
        internal ClientSymbols Symbols { get; private set; }

        #endregion Internal instrument symbols

        #region ISymbolList implementation

        /// <summary>
        /// Gets the item by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The child symbol with the specified name.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Child symbol doesn't exist.</exception>
        public ISymbol this[string name]
        {
            get
            {
                // A missing name and a child hidden by the service-level filter both give null
                // here. Both are reported as the same exception.
                var item = Symbols.GetSymbolAdapter(Adaptee[name]);
                if (item == null)
                {
                    throw new ArgumentOutOfRangeException("Child symbol doesn't exist.");
                }

                return item;
            }
        }

        /// <summary>
        /// Gets the item at the specified zero-based index.
        /// </summary>
        /// <param name="index">The zero-based index.</param>
        /// <returns>The child symbol at this index.</returns>
        /// <exception cref="IndexOutOfRangeException">Index was outside the bounds of this list.</exception>
        public ISymbol this[int index]
        {
            get
            {
                try
                {
                    // ElementAt walks the unfiltered back-end collection. A position that holds a
                    // hidden symbol returns null instead of throwing.
                    return Symbols.GetSymbolAdapter(Adaptee.ElementAt(index));
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    throw new IndexOutOfRangeException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets the number of child symbols.
        /// </summary>
        /// <value>The number of child symbols.</value>
        public int Count
        {
            get
            {
                // This counts every back-end child, including ones the enumerator skips as hidden.
                // It may therefore exceed the number of enumerated items.
                return Adaptee.Count();
            }
        }

        /// <summary>
        /// Gets the index of the symbol in this symbol list.
        /// </summary>
        /// <param name="item">The symbol to search for.</param>
        /// <returns>The index of the symbol in this symbol list or -1 if not found.</returns>
        public int IndexOf(ISymbol item)
        {
            // The position is counted over the unfiltered collection, so it matches the integer
            // indexer and not the enumeration order.
            int count = -1;
            foreach (var cmItem in Adaptee)
            {
                count++;
                // This is a reference comparison. It works because the cache hands out one adapter
                // per back-end symbol.
                if (Symbols.GetSymbolAdapter(cmItem) == item)
                {
                    return count;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets a value indicating whether this symbol list contains this specified symbol.
        /// </summary>
        /// <param name="item">The symbol to search for.</param>
        /// <returns><see langword="true" /> when symbol is contained in this symbol list, <see langword="false" /> otherwise.</returns>
        public bool Contains(ISymbol item)
        {
            // The adapter is mapped back to its adaptee, so two adapters over the same back-end
            // symbol count as a match.
            return Adaptee.Any(cmItem => cmItem == Symbols.GetSymbolAdaptee(item));
        }

        #endregion ISymbolList implementation

        #region IEnumerable<ISymbol> implementation

        public IEnumerator<ISymbol> GetEnumerator()
        {
            foreach (var cmItem in Adaptee)
            {
                var client = Symbols.GetSymbolAdapter(cmItem);
                // Symbols rejected by the service-level filter are left out of enumeration.
                if (client != null)
                {
                    yield return client;
                }
            }
        }

        #endregion IEnumerable<ISymbol> implementation

        #region IEnumerable implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable implementation
    }
}
