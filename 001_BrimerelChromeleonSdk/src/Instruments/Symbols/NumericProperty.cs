/*
 * Adapts a Chromeleon numeric property. It exposes the cached numeric type and reads the current
 * online value as a nullable double. OnlineValueChanged subscriptions are routed through the base
 * Property, which manages the single subscription to the online value.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;
	using DataTypes=Dionex.Chromeleon.Common.DataTypes;

	internal class NumericProperty : Property, INumericProperty
	{
        public NumericProperty(ClientSymbols symbols, Symbols.INumericProperty adaptee)
			: base(symbols, adaptee)
		{
		}

        ITypeNumeric m_TypeNumeric;
        public ITypeNumeric CmType
        {
            get
            {
                if (m_TypeNumeric == null)
                {
                    m_TypeNumeric = new TypeNumeric(NumericPropertyAdaptee.TypeNumeric);
                }
                return m_TypeNumeric;
            }
        }

        public double? OnlineValue
        {
            get 
            {
                // If there is no online value, or it is not numeric, the as cast gives null and
                // the property returns null instead of throwing.
                DataTypes.INumericValue value = NumericPropertyAdaptee.OnlineSymbolValue as DataTypes.INumericValue;

                return value != null ? value.Value : (double?)null;
            }
        }

        public event EventHandler OnlineValueChanged
        {
            // Custom accessors hand each handler to Property. There, the first subscriber hooks
            // the online value and the last removal unhooks it.
            add { RegisterOnlineValueChanged(value); }
            remove { UnregisterOnlineValueChanged(value); }
        }

        Symbols.INumericProperty NumericPropertyAdaptee
        {
            get { return Adaptee as Symbols.INumericProperty; }
        }
	}
}
