/*
 * Presents a Chromeleon symbol collection as a read-only list of SDK parameters. Each access
 * converts the underlying symbol to its adapter through ClientSymbols, so no adapter list is
 * stored here and results follow the live collection. Lookup by name throws
 * ArgumentOutOfRangeException when no parameter adapter is found. Lookup by position turns the
 * range error into IndexOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

    internal class ParameterList : AdapterItem<Symbols.ISymbolCollection>, IParameterList
	{
        public ParameterList(ClientSymbols symbols, Symbols.ISymbolCollection cmSymbolCollection)
            : base(cmSymbolCollection)
        {
            Symbols = symbols;
        }

        internal ClientSymbols Symbols { get; private set; }

        #region IParameterList Members
        public IParameter this[string name]
        {
            get 
            { 
                // Because of the as cast, a symbol that exists but whose adapter is not an
                // IParameter is treated as missing.
                IParameter item = Symbols.GetSymbolAdapter(Adaptee[name]) as IParameter;
                if (item == null)
                {
                    throw new ArgumentOutOfRangeException("Child symbol doesn't exist.");
                }
                return item;
            }
        }

        public IParameter this[int index]
	    {
            get
            {
                try
                {
                    // ElementAt walks the enumeration, so positional access takes linear time. An
                    // index outside the range makes ElementAt throw ArgumentOutOfRangeException. A
                    // symbol whose adapter is not an IParameter yields null here, whereas the name
                    // indexer throws.
                    return Symbols.GetSymbolAdapter(Adaptee.ElementAt(index)) as IParameter;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new IndexOutOfRangeException(e.Message);
                }
            }
        }

	    #endregion

        #region IReadOnlyList<IParameter> Members

        public int Count
	    {
            get
            {
                // The LINQ Count counts every child symbol, including those whose adapter is not a
                // parameter.
                return Adaptee.Count();
            }
        }

	    public int IndexOf (IParameter item)
	    {
            // For example, if item is the adapter of the third symbol, index goes 0, 1, 2 and 2 is
            // returned. Adapters are compared by reference.
            int index = -1;
            foreach (Symbols.ISymbol cmItem in Adaptee)
            {
	            index++;
                if (Symbols.GetSymbolAdapter(cmItem) == item)
                {
                    return index;
                }
            }
            return -1;
        }

	    public bool Contains (IParameter item)
	    {
            // Works in the opposite direction to IndexOf: item is mapped back to its Chromeleon
            // symbol, which is then compared by reference with each element.
            return Adaptee.Any(cmItem => cmItem == Symbols.GetSymbolAdaptee(item));
        }
        #endregion

        #region IEnumerable<IParameter> Members

        public IEnumerator<IParameter> GetEnumerator()
        {
            foreach (Symbols.ISymbol cmItem in Adaptee)
            {
                // Symbols whose adapter is not an IParameter are skipped, so enumeration can yield
                // fewer items than Count.
                IParameter item = Symbols.GetSymbolAdapter(cmItem) as IParameter;
                if(item != null)
                {
                    yield return item;
                }
            }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
