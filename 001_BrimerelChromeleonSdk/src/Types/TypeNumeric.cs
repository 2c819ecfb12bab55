/*
 * Wraps a platform numeric type, exposing its digit count, unit, default, range and discrete
 * values, and validates doubles against it. The SDK-form constructor rebuilds the range bounds and
 * each discrete value as new platform objects. After that, every getter reads the adaptee, and the
 * range and discrete-value adapters are created on first access and cached. Validation runs the
 * platform numeric helper with the default numeric format and changes only the no-value outcome.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using DataTypes = Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class TypeNumeric : AdapterItem<DataTypes.ITypeNumeric>, Chromeleon.Sdk.Interfaces.Types.ITypeNumeric, ITypeAdapter
    {
        public TypeNumeric(DataTypes.ITypeNumeric adaptee) : base(adaptee)
        { }

        /// <summary>
        /// discreteValues must not be null, but range may be, which gives a platform type whose
        /// Range is null. For a range (0, 100) the adaptee gets a platform Range with Minimum 0 and
        /// Maximum 100. Digits and unit are passed to the platform constructor as given.
        /// </summary>
        public TypeNumeric(int digits, string unit, double? defaultValue, IRange<double> range,
            IEnumerable<IDiscreteValue<double>> discreteValues)
        {
            if (discreteValues == null) throw new ArgumentNullException(nameof(discreteValues));

            var discreteValueCollection = new DataTypes.DiscreteValueCollection<double>();
            foreach (var discreteValue in discreteValues)
                discreteValueCollection.Add(new DataTypes.DiscreteValue<double>(discreteValue.Value, discreteValue.Name));

            DataTypes.Range<double> adapteeRange = null;
            if (range != null)
                adapteeRange = new DataTypes.Range<double>(range.Minimum, range.Maximum);

            Adaptee = new DataTypes.TypeNumeric(adapteeRange, defaultValue, digits, unit, discreteValueCollection);
        }

        /// <summary>
        /// Supplies an empty discrete-value list, which the main constructor turns into an empty
        /// platform collection.
        /// </summary>
        public TypeNumeric(int digits, string unit, double? defaultValue, IRange<double> range)
            : this(digits, unit, defaultValue, range, new DiscreteValueCollection<double>())
        { }

        public override string ToString() =>
            Adaptee.ToString();

        public int Digits => Adaptee.Digits;

        /// <summary>
        /// Maps to the adaptee's DefaultUnit property, not to a property named Unit.
        /// </summary>
        public string Unit => Adaptee.DefaultUnit;

        public double? Default => Adaptee.Default;

        public IRange<double> Range
        {
            get
            {
                // Tested before the cache on each call, so a type without a range returns null
                // instead of an adapter.
                if (Adaptee.Range == null)
                    return null;

                if (m_RangeAdapter == null)
                    m_RangeAdapter = new Range<double>(Adaptee.Range); 
                return m_RangeAdapter;
            }
        }

        public IEnumerable<IDiscreteValue<double>> DiscreteValues
        {
            get
            { 
                if (m_DiscreteValueAdapter == null)
                    m_DiscreteValueAdapter = new DiscreteValueCollection<double>(Adaptee.DiscreteValues);
                return m_DiscreteValueAdapter;
            }
        }

        public IValidationResult Validate(double? value)
        {
            var parseResult = DataTypes.TypeNumericHelper.CheckValue(Adaptee, value, DataTypes.NumericFormatInfo.DefaultFormat);

            // Numerics cannot be invalid JSON (empty);
            // "null values are acceptable" is meant for instruments.
            if (parseResult.Error == DataTypes.ParseError.NoValueError)
                parseResult = DataTypes.ParseResult.FromError(DataTypes.ParseError.ValidationUnknownError);

            return new ValidationResult(parseResult);
        }

        Dionex.Chromeleon.Common.DataTypes.IType ITypeAdapter.Adaptee => Adaptee;

        void ITypeAdapter.Update(Dionex.Chromeleon.Common.DataTypes.IType otherType)
        {
            // Update takes effect only when the adaptee implements IUpdatableType; otherwise the
            // call is silently skipped.
            var updatable = Adaptee as DataTypes.IUpdatableType;
            updatable?.Update(otherType);
        }

        private Range<double> m_RangeAdapter;

        private DiscreteValueCollection<double> m_DiscreteValueAdapter;
    }
}
