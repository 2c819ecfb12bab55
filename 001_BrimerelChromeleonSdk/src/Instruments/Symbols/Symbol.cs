/*
 * Base adapter for Chromeleon symbols. It holds the shared ClientSymbols lookup that every adapter
 * uses to turn Chromeleon symbols into SDK adapters and back. Name, path and string form are
 * passed through, while parent, children and child lookups are mapped to adapters. Children are
 * wrapped once in a cached SymbolList. Dynamic devices get an empty list there and reach their
 * real children through Device.GetCustomVariables, with EmptySymbolCollection supplying the empty
 * collection.
 */
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Symbol : AdapterItem<Symbols.ISymbol>, ISymbol
	{
	    /// <summary>
	    /// Cache behind Children, null until the first read.
	    /// </summary>
	    SymbolList m_SymbolList;
        public Symbol(ClientSymbols symbols, Symbols.ISymbol adaptee)
            : base(adaptee)
        {
            Symbols = symbols;
        }

	    /// <summary>
	    /// Set once in the constructor. Derived adapters use it to fetch adapters for related
	    /// symbols.
	    /// </summary>
	    protected ClientSymbols Symbols { get; private set; }

	    public string Name
        {
            get 
            { 
                return Adaptee.Name; 
            }
        }

	    public string Path
        {
            get 
            { 
                return Adaptee.Path;
            }
        }

	    public ISymbol Parent
	    {
            get
            {
                // A root symbol has no parent and yields null without a lookup.
                return Adaptee.Parent == null ? null : Symbols.GetSymbolAdapter(Adaptee.Parent);
            }
	    }

        public ISymbolList Children
        {
            get
            {
                // the symbol's child list is created once and then cached
                if (m_SymbolList == null)
                {
                    // dynamic device (e.g. custom data collector) mustn't expose the device symbol's children but the custom variables instead
                    Dionex.Chromeleon.Common.Symbols.Interfaces.IDevice device = Adaptee as Dionex.Chromeleon.Common.Symbols.Interfaces.IDevice;
                    if (device != null && device.HasDynamicProperties)
                    {
                        m_SymbolList = new SymbolList(Symbols, new EmptySymbolCollection());
                    }
                    else
                    {
                        m_SymbolList = new SymbolList(Symbols, Adaptee.Children);
                    }
                }
                return m_SymbolList;
            }
        }

	    public ISymbol FindChild(string symbolPath)
	    {
	        // A null path returns null without touching the adaptee.
	        return symbolPath == null ? null : Symbols.GetSymbolAdapter(Adaptee.Child(symbolPath));
	    }

        public AuditLevel AuditLevel
        {
            get
            {
                // Converts the Chromeleon audit level to the SDK type through the GetSdkWrapper
                // extension.
                return Adaptee.AuditLevel.GetSdkWrapper();
            }
        }

        public override string ToString()
        {
            return Adaptee.ToString();
        }

        /// <summary>
        /// A collection with no items. Enumeration ends at once, the name indexer always throws
        /// IndexOutOfRangeException, and CanChange reports false.
        /// </summary>
        internal class EmptySymbolCollection : Dionex.Chromeleon.Common.Symbols.Interfaces.ISymbolCollection
        {
            public bool CanChange
            {
                get { return false; }
            }

            public event System.ComponentModel.ListChangedEventHandler ListChanged
            {
                // Empty accessors mean handlers are neither stored nor called, so no change is
                // ever reported.
                add { }
                remove { }
            }

            public Dionex.Chromeleon.Common.Symbols.Interfaces.ISymbol this[string index]
            {
                get { throw new System.IndexOutOfRangeException(); }
            }

            public System.Collections.Generic.IEnumerator<Dionex.Chromeleon.Common.Symbols.Interfaces.ISymbol> GetEnumerator()
            {
                yield break;
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                yield break;
            }
        }
	}
}
