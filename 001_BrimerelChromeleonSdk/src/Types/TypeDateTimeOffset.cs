/*
 * Wraps a platform date-time-offset type so SDK callers can read its default, range and discrete
 * values and validate a value against it. The SDK-form constructor rebuilds the given range and
 * discrete values as new platform objects and creates the adaptee. After that, every property
 * reads from the wrapped adaptee. The range and discrete-value adapters are built on first access
 * and cached in two fields. Validation delegates to a platform helper and changes only the
 * no-value outcome before wrapping the result.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using DataTypes = Dionex.Chromeleon.Common.DataTypes;
using DateTimeOffsetType = Dionex.Chromeleon.Common.DataTypes.TypeDateTimeOffset;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class TypeDateTimeOffset : AdapterItem<DataTypes.ITypeDateTimeOffset>, Interfaces.Types.ITypeDateTimeOffset, ITypeAdapter
    {
        public TypeDateTimeOffset(DataTypes.ITypeDateTimeOffset adaptee)
            : base(adaptee)
        { }

        /// <summary>
        /// A null discreteValues throws ArgumentNullException, but a null range is allowed and
        /// leaves the platform type without a range. Each SDK discrete value is rebuilt from its
        /// Value and Name, so a one-entry list (t, "Start") yields a one-entry platform collection
        /// holding t and "Start".
        /// </summary>
        public TypeDateTimeOffset(DateTimeOffset? defaultValue, IRange<DateTimeOffset> range,
            IEnumerable<IDiscreteValue<DateTimeOffset>> discreteValues)
        {
            if (discreteValues == null) throw new ArgumentNullException(nameof(discreteValues));

            var discreteValueCollection = new DataTypes.DiscreteValueCollection<DateTimeOffset>();
            foreach (var discreteValue in discreteValues)
                discreteValueCollection.Add(new DataTypes.DiscreteValue<DateTimeOffset>(discreteValue.Value, discreteValue.Name));

            DataTypes.Range<DateTimeOffset> adapteeRange = null;
            if (range != null)
                adapteeRange = new DataTypes.Range<DateTimeOffset>(range.Minimum, range.Maximum);

            Adaptee = new DateTimeOffsetType(adapteeRange, defaultValue, discreteValueCollection);
        }

        /// <summary>
        /// Passes an empty SDK collection, which the main constructor turns into an empty platform
        /// discrete-value collection.
        /// </summary>
        public TypeDateTimeOffset(DateTimeOffset? defaultValue, IRange<DateTimeOffset> range)
            : this(defaultValue, range, new DiscreteValueCollection<DateTimeOffset>())
        { }

        public override string ToString() =>
            Adaptee.ToString();

        public DateTimeOffset? Default => Adaptee.Default;

        public IEnumerable<IDiscreteValue<DateTimeOffset>> DiscreteValues
        {
            get
            {
                if (m_DiscreteValueAdapter == null)
                    m_DiscreteValueAdapter = new DiscreteValueCollection<DateTimeOffset>(Adaptee.DiscreteValues);
                return m_DiscreteValueAdapter;
            }
        }

        public IRange<DateTimeOffset> Range
        {
            get
            {
                // Checked on every call before the cache, so a type without a range keeps
                // returning null and never creates an adapter.
                if (Adaptee.Range == null)
                    return null;

                if (m_RangeAdapter == null)
                    m_RangeAdapter = new Range<DateTimeOffset>(Adaptee.Range);
                return m_RangeAdapter;
            }
        }

        public IValidationResult Validate(DateTimeOffset? value)
        {
            // A null value is also forwarded to the helper; if the helper reports no value, that
            // outcome is replaced below.
            var parseResult = DataTypes.TypeDateTimeHelper.CheckValue(Adaptee, value);

            // DateTimeOffset cannot be invalid JSON (empty);
            // "null values are acceptable" is meant for instruments.
            if (parseResult.Error == DataTypes.ParseError.NoValueError)
                parseResult = DataTypes.ParseResult.FromError(DataTypes.ParseError.ValidationUnknownError);

            return new ValidationResult(parseResult);
        }

        Dionex.Chromeleon.Common.DataTypes.IType ITypeAdapter.Adaptee => Adaptee;

        void ITypeAdapter.Update(Dionex.Chromeleon.Common.DataTypes.IType otherType)
        {
            // Only an adaptee that implements IUpdatableType takes the other type's settings;
            // otherwise the call does nothing.
            var updatable = Adaptee as DataTypes.IUpdatableType;
            updatable?.Update(otherType);
        }

        private Range<DateTimeOffset> m_RangeAdapter;
        private DiscreteValueCollection<DateTimeOffset> m_DiscreteValueAdapter;
    }
}
