/*
 * Adapts a Chromeleon reference parameter and exposes its value type as a string type, which is
 * wrapped once in a TypeString and cached.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class ReferenceParameter : Parameter, IReferenceParameter
	{
        public ReferenceParameter(ClientSymbols symbols, Symbols.IReferenceParameter adaptee)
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
                    // The as cast gives null when the adaptee's ValueType is not a string type,
                    // and TypeString then receives that null.
                    m_TypeString = new TypeString(ReferenceParameterAdaptee.ValueType as Dionex.Chromeleon.Common.DataTypes.ITypeString);
                }
                return m_TypeString;
            }
        }

        Symbols.IReferenceParameter ReferenceParameterAdaptee
        {
            get { return Adaptee as Symbols.IReferenceParameter; }
        }
	}
}
