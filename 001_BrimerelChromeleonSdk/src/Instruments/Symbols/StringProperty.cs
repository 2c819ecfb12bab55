using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;
using CmTypes = Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A class representing a client API IStringProperty object for a Chromeleon 7 client symbol
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	CmType.
    /// 2.	OnlineValue.
    /// 3.	OnlineValueChanged.
    /// </remarks>
    /// <seealso cref="IStringProperty" />
    internal class StringProperty : Property, IStringProperty
    {
        /// <summary>
        /// Store the type of this property.
        /// </summary>
        private ITypeString m_TypeString;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringProperty" /> class.
        /// </summary>
        /// <param name="symbols">The symbol tree wrapper for this instance.</param>
        /// <param name="adaptee">The CM adaptee to use.</param>
        public StringProperty(ClientSymbols symbols,
            CmSymbols.IStringProperty adaptee)
            : base(symbols, adaptee)
        {
        }

        /// <summary>
        /// Gets the property value type.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The property value type.</value>
        public ITypeString CmType
        {
            // The value type is read from the adaptee once and kept for the life of this adapter.
            // Later changes to the adaptee's type are not picked up.
            get
            {
                // Lazy initialization
                if (m_TypeString == null)
                {
                    // If the adaptee's value type is not a back-end ITypeString, the cast yields
                    // null and the wrapper is built around null.
                    m_TypeString = new Types.TypeString(StringPropertyAdaptee.ValueType as CmTypes.ITypeString);
                }

                return m_TypeString;
            }
        }

        /// <summary>
        /// Gets the online symbol value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The online symbol value.</value>
        public string OnlineValue
        {
            get
            {
                // The online value may be missing or of another value type. Either case gives null
                // instead of an exception.
                var value = StringPropertyAdaptee.OnlineSymbolValue as CmTypes.IStringValue;
                if (value != null)
                {
                    return value.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Occurs when [online value changed].
        /// </summary>
        public event System.EventHandler OnlineValueChanged
        {
            add
            {
                // Subscription goes through the shared Property helpers, so add and remove must
                // stay paired with the same delegate instance.
                RegisterOnlineValueChanged(value);
            }

            remove
            {
                UnregisterOnlineValueChanged(value);
            }
        }

        /// <summary>
        /// Gets the CM adaptee.
        /// </summary>
        /// <value>The CM adaptee.</value>
        private CmSymbols.IStringProperty StringPropertyAdaptee
        {
            get
            {
                // The constructor takes only a back-end IStringProperty, so this cast matches the
                // adaptee the instance was built with.
                return Adaptee as CmSymbols.IStringProperty;
            }
        }
    }
}
