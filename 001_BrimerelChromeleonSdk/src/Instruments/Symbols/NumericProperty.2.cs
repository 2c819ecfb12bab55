using Dionex.Chromeleon.Common.DataTypes.Quantities;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Units;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Units;
using CmSymbols = Dionex.Chromeleon.Common.Symbols.Interfaces;
using CmTypes = Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
    /// <summary>
    /// A class representing a client API INumericProperty object for a Chromeleon 7 client symbol
    /// </summary>
    /// <seealso cref="NumericParameter" />
    /// <seealso cref="ISUOMProperty" />
    internal class NumericProperty : Property, INumericProperty
    {
        #region Member variables

        /// <summary>
        /// Store the cached property value type.
        /// </summary>
        private ITypeQuantity m_CmType;

        #endregion Member variables

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericProperty" /> class.
        /// </summary>
        /// <param name="symbols">The symbol tree wrapper for this instance.</param>
        /// <param name="adaptee">The CM adaptee to use.</param>
        public NumericProperty(ClientSymbols symbols,
            CmSymbols.INumericProperty adaptee)
            : base(symbols, adaptee)
        {
        }

        /// <summary>
        /// Occurs when online value has changed.
        /// </summary>
        public event System.EventHandler OnlineValueChanged
        {
            add
            {
                RegisterOnlineValueChanged(value);
            }

            remove
            {
                UnregisterOnlineValueChanged(value);
            }
        }

        #region Public properties.

        /// <summary>
        /// Gets the property value type.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The property value type.</value>
        public ITypeQuantity CmType
        {
            get
            {
                if (m_CmType == null)
                {
                    // The unit type is built once from the adaptee's value type and then reused.
                    m_CmType = new TypeQuantity(Symbols, NumericPropertyAdaptee.ValueType);
                }

                return m_CmType;
            }
        }

        /// <summary>
        /// Gets the C# client SDK operational limit you can set.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// <para></para>
        /// Implements a method observer.
        /// </remarks>
        /// <value>The C# client SDK operational limit you can set.</value>
        public double MinLimit
        {
            get
            {
                // The operations unit system is made the default only for this call and is
                // restored on dispose. The returned double is therefore expressed in operations
                // units.
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    return NumericPropertyAdaptee.GetMinLimit();
                }
            }

            set
            {
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    // The value passed in is interpreted in the operations unit system while this
                    // scope is active.
                    NumericPropertyAdaptee.SetMinLimit(value);
                }
            }
        }

        /// <summary>
        /// Gets the C# client SDK operational limit you can set.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// <para></para>
        /// Implements a method observer.
        /// </remarks>
        /// <value>The C# client SDK operational limit you can set.</value>
        public double MaxLimit
        {
            get
            {
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    return NumericPropertyAdaptee.GetMaxLimit();
                }
            }

            set
            {
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    NumericPropertyAdaptee.SetMaxLimit(value);
                }
            }
        }

        /// <summary>
        /// Gets the nominal value of this property as object.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The nominal value of this property.</value>
        public Quantity ValueNominal
        {
            get
            {
                // An unset nominal value gives null here, which is mapped to Quantity.Empty.
                var localCmValue = GetCurrentQuantity(NumericPropertyAdaptee.ValueNominal);

                if (localCmValue != null)
                {
                    return new Quantity(localCmValue.Value, localCmValue.OriginalUnit.ToString());
                }

                return Quantity.Empty;
            }

            set
            {
                // Setting an empty quantity clears the back-end nominal value instead of writing
                // zero.
                if (value.IsEmpty)
                {
                    ((CmSymbols.IProperty)Adaptee).ValueNominal = null;
                    return;
                }

                // The unit carried by the quantity is passed to the back end, so no default unit
                // system scope is needed here.
                var cmQuantity = GetCmQuantity(value.Value, value.Unit);
                ((CmSymbols.IProperty)Adaptee).ValueNominal = cmQuantity;
            }
        }

        /// <summary>
        /// Gets the nominal value of this property as double.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The nominal value of this property.</value>
        public double NominalValue
        {
            get
            {
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    // Unlike ValueNominal, this plain double is read in the operations unit
                    // system.
                    return NumericPropertyAdaptee.NominalValue;
                }
            }

            set
            {
                using (UnitSystemRegistry.OperationsUnitSystem.AsDefaultUnitSystem())
                {
                    NumericPropertyAdaptee.NominalValue = value;
                }
            }
        }

        /// <summary>
        /// Gets the online value of this property as object.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The online value of this property.</value>
        public Quantity OnlineValue
        {
            get
            {
                var localCmValue = GetCurrentQuantity(NumericPropertyAdaptee.OnlineValue);

                if (localCmValue != null)
                {
                    // The original unit is kept, so the number is not converted to the current
                    // default unit.
                    return new Quantity(localCmValue.Value, localCmValue.OriginalUnit.ToString());
                }

                return Quantity.Empty;
            }
        }

        /// <summary>
        /// Gets the heuristic capabilities of this property value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The heuristic capabilities of this property value.</value>
        public ValueCaps ValueCaps
        {
            get
            {
                return NumericPropertyAdaptee.ValueCaps;
            }
        }

        /// <summary>
        /// Gets the CM adaptee.
        /// </summary>
        /// <value>The CM adaptee.</value>
        private CmSymbols.INumericProperty NumericPropertyAdaptee
        {
            get
            {
                return Adaptee as CmSymbols.INumericProperty;
            }
        }

        #endregion Public properties.

        #region ISUOMProperty implementation.

        /// <summary>
        /// Sets the selected UOM value.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public void SetUOMSelectedValue(IUOM newValue)
        {
            // The selected unit is changed on the back-end property itself, so the change is
            // visible to every adapter of this symbol.
            NumericPropertyAdaptee.SetUOMSelectedValue(GetUnit(newValue));
        }

        /// <summary>
        /// Gets the selected UOM value.
        /// </summary>
        /// <returns>The selected UOM.</returns>
        public IUOM GetUOMSelectedValue()
        {
            // A selection that is not a string is reported as no selection (null).
            string unit = NumericPropertyAdaptee.GetUOMSelectedValue() as string;
            return unit == null ? null : new UOM {Name = unit};
        }

        /// <summary>
        /// Occurs when [UOM selected value changed].
        /// </summary>
        public event System.EventHandler UOMSelectedValueChanged
        {
            add
            {
                // Handlers are attached directly to the back-end event, so the sender seen by a
                // handler is the back-end property rather than this adapter.
                NumericPropertyAdaptee.UOMSelectedValueChanged += value;
            }

            remove
            {
                NumericPropertyAdaptee.UOMSelectedValueChanged -= value;
            }
        }

        #endregion ISUOMProperty implementation.
    }
}
