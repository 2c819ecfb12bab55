using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A class representing a client API IStruct object for a Chromeleon 7 client symbol.
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	DefaultSetProperty.
    /// 2.	DefaultGetProperty.
    /// </remarks>
    /// <seealso cref="IStruct" />
    internal class Struct : Symbol, IStruct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Struct" /> class.
        /// </summary>
        /// <param name="symbols">The symbol tree wrapper for this instance.</param>
        /// <param name="adaptee">The CM adaptee to use.</param>
        public Struct(ClientSymbols symbols, 
            CmSymbols.IStruct adaptee)
            : base(symbols, adaptee)
        {
        }

        /// <summary>
        /// Gets the default get property.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The default get property.</value>
        public IProperty DefaultGetProperty
        {
            get
            {
                // The result is null when the back-end default property is null, is hidden by the
                // service-level filter, or does not adapt to an IProperty.
                return Symbols.GetSymbolAdapter<IProperty>(StructAdaptee.DefaultGetProperty);
            }
        }

        /// <summary>
        /// Gets the default set property.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The default set property.</value>
        public IProperty DefaultSetProperty
        {
            get
            {
                // This follows the same null rules as DefaultGetProperty: no default, a filtered
                // symbol, or a non-property adapter all give null.
                return Symbols.GetSymbolAdapter<IProperty>(StructAdaptee.DefaultSetProperty);
            }
        }

        /// <summary>
        /// Gets the CM adaptee.
        /// </summary>
        /// <value>The CM adaptee.</value>
        private CmSymbols.IStruct StructAdaptee
        {
            get
            {
                // The factory only builds this class for a back-end IStruct, so this cast matches
                // the stored adaptee.
                return Adaptee as CmSymbols.IStruct;
            }
        }
    }
}
