/*
 * Wraps a platform string type, exposing its maximum length, default and discrete values. It
 * validates strings through the adaptee's own Validate method with the default string format. The
 * SDK-form constructor checks its inputs, rebuilds each discrete value into a new platform
 * collection and creates the adaptee. The discrete-value adapter is then created on first access
 * and cached.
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
    internal class TypeString : AdapterItem<DataTypes.ITypeString>, Chromeleon.Sdk.Interfaces.Types.ITypeString, ITypeAdapter
    {
        public TypeString(DataTypes.ITypeString adaptee) : base(adaptee)
        { }

        /// <summary>
        /// The length check runs before the null check, so when both inputs are bad,
        /// ArgumentException is the one thrown. With maxLength 5, a default of "abcde" passes and
        /// "abcdef" throws, while a null default is not length-checked. Unlike the numeric and date
        /// types, there is no range.
        /// </summary>
        public TypeString(int maxLength, string defaultValue, IEnumerable<IDiscreteValue<string>> discreteValues)
        {
            if (defaultValue != null && defaultValue.Length > maxLength)
                throw new ArgumentException(Resources.ValueOutOfRange);
            if (discreteValues == null)
                throw new ArgumentNullException(nameof(discreteValues));

            var discreteValueCollection = new DataTypes.DiscreteValueCollection<string>();
            foreach (var discreteValue in discreteValues)
                discreteValueCollection.Add(new DataTypes.DiscreteValue<string>(discreteValue.Value, discreteValue.Name));

            Adaptee = new DataTypes.TypeString(maxLength, defaultValue, discreteValueCollection);
        }

        public TypeString(int maxLength, string defaultValue)
            : this(maxLength, defaultValue, new DiscreteValueCollection<string>())
        { }

        public override string ToString() =>
            Adaptee.ToString();

        public int MaxLength => Adaptee.MaxLength;

        public IEnumerable<IDiscreteValue<string>> DiscreteValues
        {
            get
            {
                // Created on first read and returned again on later reads.
                if (m_DiscreteValueAdapter == null)
                    m_DiscreteValueAdapter = new DiscreteValueCollection<string>(Adaptee.DiscreteValues);
                return m_DiscreteValueAdapter;
            }
        }

        public string Default => Adaptee.Default;

        public IValidationResult Validate(string value)
        {
            // Unlike the numeric and date-time types, validation goes through the adaptee itself
            // rather than a static helper.
            var parseResult = Adaptee.Validate(value, DataTypes.StringFormatInfo.DefaultFormat);

            // Strings cannot be invalid JSON (empty);
            // "null values are acceptable" is meant for instruments.
            if (parseResult.Error == DataTypes.ParseError.NoValueError)
                parseResult = DataTypes.ParseResult.FromError(DataTypes.ParseError.ValidationUnknownError);

            return new ValidationResult(parseResult);
        }

        Dionex.Chromeleon.Common.DataTypes.IType ITypeAdapter.Adaptee => Adaptee;

        void ITypeAdapter.Update(Dionex.Chromeleon.Common.DataTypes.IType otherType)
        {
            // Does nothing unless the adaptee implements IUpdatableType.
            var updatable = Adaptee as DataTypes.IUpdatableType;
            updatable?.Update(otherType);
        }

        private DiscreteValueCollection<string> m_DiscreteValueAdapter;
    }
}
