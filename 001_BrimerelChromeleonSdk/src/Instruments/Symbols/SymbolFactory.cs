using System;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A factory class used to create a specialization <see cref="ISymbol"/> object from a low-level CM SDK symbol object.
    /// </summary>
    internal static class SymbolFactory
    {
        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SymbolFactory));

        /// <summary>
        /// Factory method to create an ISymbol object of proper type.
        /// </summary>
        /// <param name="symbols">The symbol tree wrapper for this instance.</param>
        /// <param name="adaptee">The CM SDK adaptee.</param>
        /// <returns>The ISymbol object.</returns>
        /// <exception cref="System.InvalidOperationException">SymbolFactory: Unknown symbol type</exception>
        public static ISymbol CreateSymbol(ClientSymbols symbols, CmSymbols.ISymbol adaptee)
        {
            // The checks run in order and the first match wins, so a symbol table becomes a plain
            // Symbol even if it also implements another interface. Reordering them changes which
            // adapter is built.
            if (adaptee is CmSymbols.ISymbolTable)
            {
                return new Symbol(symbols, adaptee);
            }

            // Properties are tested before parameters. Moving a broader interface above a narrower
            // one would make the narrower adapter unreachable.
            if (adaptee is CmSymbols.IStringProperty)
            {
                return new StringProperty(symbols, adaptee as CmSymbols.IStringProperty);
            }

            if (adaptee is CmSymbols.INumericProperty)
            {
                return new NumericProperty(symbols, adaptee as CmSymbols.INumericProperty);
            }

            if (adaptee is CmSymbols.IStringParameter)
            {
                return new StringParameter(symbols, adaptee as CmSymbols.IStringParameter);
            }

            if (adaptee is CmSymbols.INumericParameter)
            {
                return new NumericParameter(symbols, adaptee as CmSymbols.INumericParameter);
            }

            if (adaptee is CmSymbols.IReferenceParameter)
            {
                return new ReferenceParameter(symbols, adaptee as CmSymbols.IReferenceParameter);
            }

            if (adaptee is CmSymbols.IChannel)
            {
                return new Channel(symbols, adaptee as CmSymbols.IChannel);
            }

            if (adaptee is CmSymbols.IDevice)
            {
                return new Device(symbols, adaptee as CmSymbols.IDevice);
            }

            if (adaptee is CmSymbols.IStruct)
            {
                return new Struct(symbols, adaptee as CmSymbols.IStruct);
            }

            if (adaptee is CmSymbols.ICommand)
            {
                return new Command(symbols, adaptee as CmSymbols.ICommand);
            }

            // An unknown back-end type is logged as fatal before it is thrown. The exception is
            // not caught here, so it reaches the caller of GetSymbolAdapter.
            var exception = new InvalidOperationException("SymbolFactory: Unknown symbol type");
            s_Logger.Fatal(exception.Message);
            throw exception;
        }
    }
}
