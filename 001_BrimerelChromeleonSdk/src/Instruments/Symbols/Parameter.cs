/*
 * Adapts a Chromeleon parameter symbol and passes through whether it is required and whether it is
 * given by name. The typed parameter adapters derive from it.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Parameter : Symbol, IParameter
	{
        public Parameter(ClientSymbols symbols, Symbols.IParameter adaptee)
			: base(symbols, adaptee)
		{
		}

        public bool ByName
        {
            get
            {
                return ParameterAdaptee.ByName;
            }
        }

        public bool Required
        {
            get
            {
                return ParameterAdaptee.Required;
            }
        }

        /// <summary>
        /// The as cast yields null, not an exception, if the adaptee is not a parameter.
        /// </summary>
        Symbols.IParameter ParameterAdaptee
        {
            get { return Adaptee as Symbols.IParameter; }
        }
	}
}
