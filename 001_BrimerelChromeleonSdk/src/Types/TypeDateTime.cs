/*
 * Adapts a date-time type with an optional default, range and discrete values, either around an
 * existing underlying type or around a new one built from the given values. The building
 * constructor copies each discrete value and the range bounds into new underlying objects. Range
 * and DiscreteValues create their adapters on first access and keep them. Validate checks values
 * through TypeDateTimeHelper. The explicit ITypeAdapter members expose the underlying type and
 * forward updates to it when it supports updating.
 */
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types.Collections;

namespace Brimerel.Chromeleon.Sdk.Types
{
    /// <summary>
    /// Generic type adapter for IDateTime.
    /// </summary>
    internal class TypeDateTime : AdapterItem<Dionex.Chromeleon.Common.DataTypes.ITypeDateTime>,
                                          Interfaces.Types.ITypeDateTime, Interfaces.Types.ITypeAdapter
    {
        private Range<DateTime> m_RangeAdapter;
        private Collections.DiscreteValueCollection<DateTime> m_DiscreteValueAdapter;

        public TypeDateTime(Dionex.Chromeleon.Common.DataTypes.ITypeDateTime adaptee)
            : base(adaptee)
        {
        }

        public TypeDateTime(DateTime? defaultValue, Interfaces.Types.IRange<DateTime> range, IEnumerable<Interfaces.Types.IDiscreteValue<DateTime>> discreteValues)
        {
            // Discrete values are required, but range may be null, in which case the underlying
            // type is built with no range.
            if (discreteValues == null)
            {
                throw new ArgumentNullException("discreteValues");
            }

            // create list of discrete values
            var discreteValuesList = new Dionex.Chromeleon.Common.DataTypes.DiscreteValueCollection<DateTime>();

            foreach (var discreteValue in discreteValues)
            {
                var adaptee = new Dionex.Chromeleon.Common.DataTypes.DiscreteValue<DateTime>(discreteValue.Value, discreteValue.Name);
                discreteValuesList.Add(adaptee);
            }

            // create existing range adapters
            Dionex.Chromeleon.Common.DataTypes.Range<DateTime> adapterRange = null;

            if (range != null)
            {
                adapterRange = new Dionex.Chromeleon.Common.DataTypes.Range<DateTime>(range.Minimum, range.Maximum);
            }

            var type = new Dionex.Chromeleon.Common.DataTypes.TypeDateTime(adapterRange, defaultValue, discreteValuesList);
            Adaptee = type;
        }

        /// <summary>
        /// Supplies a newly constructed discrete-value collection in place of null, which passes
        /// the null check of the main constructor.
        /// </summary>
        public TypeDateTime(DateTime? defaultValue, Interfaces.Types.IRange<DateTime> range)
            : this(defaultValue, range, new Collections.DiscreteValueCollection<DateTime>())
        {
        }

        #region Public Members

        public override string ToString()
        {
            return Adaptee.ToString();
        }

        #endregion

        #region ITypeDateTime Members

        public DateTime? Default { get { return Adaptee.Default; } }

        public IEnumerable<Interfaces.Types.IDiscreteValue<DateTime>> DiscreteValues
        {
            get
            {
                if (m_DiscreteValueAdapter == null)
                {
                    m_DiscreteValueAdapter = new Collections.DiscreteValueCollection<DateTime>(Adaptee.DiscreteValues);
                }

                return m_DiscreteValueAdapter;
            }
        }

        public Interfaces.Types.IRange<DateTime> Range
        {
            get
            {
                // The underlying range is checked on each read, so null is returned whenever the
                // type has no range, whether or not an adapter was kept earlier.
                if (Adaptee.Range == null)
                {
                    return null;
                }

                if (m_RangeAdapter == null)
                {
                    m_RangeAdapter = new Range<DateTime>(Adaptee.Range);
                }

                return m_RangeAdapter;
            }
        }

        public IValidationResult Validate(DateTime? value)
        {
            var parseResult = TypeDateTimeHelper.CheckValue(Adaptee, value);

            // An InvalidValue result is reported as MissingValue, matching the numeric value
            // check; other results pass through.
            if (parseResult.Error == ParseError.InvalidValue)
            {
                parseResult = ParseResult.FromError(ParseError.MissingValue);
            }

            return new ValidationResult(parseResult);
        }

        #endregion ITypeDateTime Members

        #region ITypeAdapter Members

        /// <summary>
        /// Lets callers holding only ITypeAdapter, such as the string custom field validation,
        /// reach the underlying type object.
        /// </summary>
        Dionex.Chromeleon.Common.DataTypes.IType Interfaces.Types.ITypeAdapter.Adaptee
        {
            get { return Adaptee; }
        }

        void Interfaces.Types.ITypeAdapter.Update(Dionex.Chromeleon.Common.DataTypes.IType otherType)
        {
            // A type that does not implement IUpdatableType ignores the update without any error.
            var updateableAdaptedType = Adaptee as IUpdatableType;
            if (updateableAdaptedType != null)
            {
                updateableAdaptedType.Update(otherType);
            }
        }
        #endregion
    }
}
