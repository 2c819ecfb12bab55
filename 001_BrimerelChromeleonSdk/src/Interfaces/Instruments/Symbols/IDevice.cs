using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IDevice : ISymbol
    {
        IProperty DefaultGetProperty { get; }

        IProperty DefaultSetProperty { get; }

        /// <summary>
        /// A method rather than a property; CustomVariablesChanged signals when its result may
        /// differ.
        /// </summary>
        ISymbolList GetCustomVariables();

        /// <summary>
        /// Occurs when the user has modified an on-line
        /// custom variable (=true).
        /// </summary>
        event EventHandler CustomVariablesChanged;
    }
}
