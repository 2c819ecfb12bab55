/*
 * Builds SDK type descriptions, ranges and discrete values by calling the adapter constructors
 * directly, so each call returns a new object. Overloads that take a minimum and maximum build a
 * Range first, then forward to the IRange overload or straight to a constructor. Some IRange
 * overloads reject a null range with ArgumentNullException. The overloads that also take discrete
 * values pass range on unchecked, and the constructor then builds a type with no range. Unit
 * conversion is handed to the converter that CmSdk supplies.
 */
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.Data.Server;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class TypeFactory : ITypeFactory
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(TypeFactory));

        /// <summary>
        /// Read once, at type initialisation, from the maximum length of the database schema's
        /// custom-value string column.
        /// </summary>
        public static readonly int CustomVariableMaxStringLength = DatabaseSchema.CustomValueStringValueColumn.MaxLength;

        /// <summary>
        /// A default longer than maxLength throws ArgumentException, and a null discreteValues
        /// throws ArgumentNullException; both come from the TypeString constructor.
        /// </summary>
        public ITypeString CreateStringType(int maxLength, string defaultValue,
            IEnumerable<IDiscreteValue<string>> discreteValues) =>
            new TypeString(maxLength, defaultValue, discreteValues);

        public ITypeString CreateStringType(int maxLength, string defaultValue) =>
            new TypeString(maxLength, defaultValue);

        public IRange<double> CreateRange(double minimum, double maximum) =>
            new Range<double>(minimum, maximum);

        /// <summary>
        /// This path always produces a non-null range, so the null check in the IRange overload
        /// never fires here.
        /// </summary>
        public ITypeNumeric CreateNumericType(int digits, string unit, double? defaultValue, double min, double max)
        {
            Range<double> range = new Range<double>(min, max);
            return CreateNumericType(digits, unit, defaultValue, range);
        }

        public ITypeNumeric CreateNumericType(int digits, string unit, double? defaultValue, double min, double max,
            IEnumerable<IDiscreteValue<double>> discreteValues)
        {
            Range<double> range=new Range<double>(min, max);
            return CreateNumericType(digits, unit, defaultValue, range, discreteValues);
        }

        public ITypeNumeric CreateNumericType(int digits, string unit, double? defaultValue, IRange<double> range)
        {
            if (range == null) throw new ArgumentNullException(nameof(range));
            return new TypeNumeric(digits, unit, defaultValue, range);
        }

        /// <summary>
        /// There is no null check here: a null range reaches the TypeNumeric constructor and yields
        /// a numeric type with no range, unlike the four-argument IRange overload.
        /// </summary>
        public ITypeNumeric CreateNumericType(int digits, string unit, double? defaultValue, IRange<double> range,
            IEnumerable<IDiscreteValue<double>> discreteValues) =>
            new TypeNumeric(digits, unit, defaultValue, range ,discreteValues);

        /// <summary>
        /// Each discrete value pairs a value with a name; these overloads differ only in value
        /// type, and each returns a new DiscreteValue.
        /// </summary>
        public IDiscreteValue<double> CreateDiscreteValue(double value, string name) =>
            new DiscreteValue<double>(value, name);

        public IDiscreteValue<DateTimeOffset> CreateDiscreteValue(DateTimeOffset value, string name) =>
            new DiscreteValue<DateTimeOffset>(value, name);

        public IRange<DateTimeOffset> CreateRange(DateTimeOffset minimum, DateTimeOffset maximum) =>
            new Range<DateTimeOffset>(minimum, maximum);

        public ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, DateTimeOffset min, DateTimeOffset max) =>
            new TypeDateTimeOffset(defaultValue, new Range<DateTimeOffset>(min, max));

        /// <summary>
        /// Rejects a null range before construction; the IRange overload that also takes discrete
        /// values does not.
        /// </summary>
        public ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, IRange<DateTimeOffset> range)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));
            return new TypeDateTimeOffset(defaultValue, range);
        }

        public ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, IRange<DateTimeOffset> range, IEnumerable<IDiscreteValue<DateTimeOffset>> discreteValues) =>
            new TypeDateTimeOffset(defaultValue, range, discreteValues);

        public ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, DateTimeOffset min, DateTimeOffset max, IEnumerable<IDiscreteValue<DateTimeOffset>> discreteValues)
        {
            var range = new Range<DateTimeOffset>(min, max);
            return new TypeDateTimeOffset(defaultValue, range, discreteValues);
        }

        public IDiscreteValue<DateTime> CreateDiscreteValue(DateTime value, string name) =>
            new DiscreteValue<DateTime>(value, name);

        public IDiscreteValue<string> CreateDiscreteValue(string value, string name) =>
            new DiscreteValue<string>(value, name);

        public IRange<DateTime> CreateRange(DateTime minimum, DateTime maximum) =>
            new Range<DateTime>(minimum, maximum);

        /// <summary>
        /// Rejects a null range; the IRange overload that also takes discrete values does not check
        /// it.
        /// </summary>
        public ITypeDateTime CreateDateTimeType(DateTime? defaultValue, IRange<DateTime> range)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));
            return new TypeDateTime(defaultValue, range);
        }

        public ITypeDateTime CreateDateTimeType(DateTime? defaultValue, DateTime min, DateTime max) =>
            new TypeDateTime(defaultValue, new Range<DateTime>(min, max));

        public ITypeDateTime CreateDateTimeType(DateTime? defaultValue, DateTime min, DateTime max, IEnumerable<IDiscreteValue<DateTime>> discreteValues) =>
            new TypeDateTime(defaultValue, new Range<DateTime>(min, max), discreteValues);

        public ITypeDateTime CreateDateTimeType(DateTime? defaultValue, IRange<DateTime> range, IEnumerable<IDiscreteValue<DateTime>> discreteValues) =>
            new TypeDateTime(defaultValue, range, discreteValues);

        /// <summary>
        /// Returns whatever CmSdk provides; the factory holds no converter of its own.
        /// </summary>
        public IUnitConverter GetUnitConverter() => CmSdk.GetUnitConverter();
    }
}
