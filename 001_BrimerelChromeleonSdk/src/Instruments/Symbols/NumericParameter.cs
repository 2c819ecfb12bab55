/*
 * Adapts a Chromeleon numeric parameter. Its only addition is the numeric type description, which
 * is wrapped in a TypeNumeric on first use and cached.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class NumericParameter : Parameter, INumericParameter
	{
        public NumericParameter(ClientSymbols symbols, Symbols.INumericParameter adaptee)
			: base(symbols, adaptee)
		{
		}

        /// <summary>
        /// Cached wrapper. After the first read of CmType it stays the same instance for the
        /// lifetime of this adapter.
        /// </summary>
        ITypeNumeric m_TypeNumeric;
        public ITypeNumeric CmType
        {
            get
            {
                if (m_TypeNumeric == null)
                {
                    m_TypeNumeric = new TypeNumeric(NumericParameterAdaptee.TypeNumeric);
                }
                return m_TypeNumeric;
            }
        }

        Symbols.INumericParameter NumericParameterAdaptee
        {
            get { return Adaptee as Symbols.INumericParameter; }
        }
	}
}
