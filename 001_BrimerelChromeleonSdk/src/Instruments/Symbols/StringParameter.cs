/*
 * Adapts a Chromeleon string parameter and exposes its value type as a string type, which is
 * wrapped once in a TypeString and cached.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class StringParameter : Parameter, IStringParameter
	{
        public StringParameter(ClientSymbols symbols, Symbols.IStringParameter adaptee)
			: base(symbols, adaptee)
		{
		}

        ITypeString m_TypeString;
        public ITypeString CmType
        {
            get
            {
                if (m_TypeString == null)
                {
                    // The as cast gives null when ValueType is not a string type, and TypeString
                    // then receives that null.
                    m_TypeString = new TypeString(StringParameterAdaptee.ValueType as Dionex.Chromeleon.Common.DataTypes.ITypeString);
                }
                return m_TypeString;
            }
        }

        Symbols.IStringParameter StringParameterAdaptee
        {
            get { return Adaptee as Symbols.IStringParameter; }
        }
	}
}
