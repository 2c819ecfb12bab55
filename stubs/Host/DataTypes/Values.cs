// Stand-in for the host's data types (Dionex.Chromeleon.Common.DataTypes): values that carry their
// type; setting Value checks it against the type, UncheckedValue does not.
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;

    public interface IValue
    {
        IType ChromeleonType { get; }
        FormatInfo DefaultFormatInfo { get; }
        object BindingValue { get; }
    }

    public interface INumericValue : IValue
    {
        double? Value { get; set; }
    }

    public interface IStringValue : IValue
    {
        string Value { get; set; }
    }

    public interface IDateTimeValue : IValue
    {
        DateTime? Value { get; set; }
    }

    public interface IDateTimeOffsetValue : IValue
    {
        DateTimeOffset? Value { get; set; }
    }

    public abstract class ValueBase<T> : IValue
    {
        protected ValueBase(IType type, T value, FormatInfo formatInfo)
        {
            ChromeleonType = type;
            DefaultFormatInfo = formatInfo;
            UncheckedValue = value;
        }

        public IType ChromeleonType { get; private set; }

        public FormatInfo DefaultFormatInfo { get; private set; }

        public object BindingValue => UncheckedValue;

        /// <summary>Sets the value without checking it against the type.</summary>
        public T UncheckedValue { get; set; }

        /// <summary>Throws ArgumentException for a value that its type does not accept (a missing value is allowed).</summary>
        public T Value
        {
            get { return UncheckedValue; }
            set
            {
                if (value != null && ChromeleonType != null)
                {
                    var result = ChromeleonType.Validate(value, DefaultFormatInfo);
                    if (!result.Success) throw new ArgumentException(result.ErrorMessage, nameof(value));
                }
                UncheckedValue = value;
            }
        }

        public override string ToString() => BindingValue == null ? string.Empty : BindingValue.ToString();
    }

    public class NumericValue : ValueBase<double?>, INumericValue
    {
        public NumericValue(ITypeNumeric type, double? value) : base(type, value, NumericFormatInfo.DefaultFormat) { }

        public override string ToString() => TypeNumericHelper.ToString((ITypeNumeric)ChromeleonType, Value, DefaultFormatInfo);
    }

    public class StringValue : ValueBase<string>, IStringValue
    {
        public StringValue(ITypeString type, string value) : base(type, value, StringFormatInfo.DefaultFormat) { }
    }

    public class DateTimeValue : ValueBase<DateTime?>, IDateTimeValue
    {
        public DateTimeValue(ITypeDateTime type, DateTime? value) : base(type, value, DateTimeFormatInfo.DefaultFormat) { }
    }

    public class DateTimeOffsetValue : ValueBase<DateTimeOffset?>, IDateTimeOffsetValue
    {
        public DateTimeOffsetValue(ITypeDateTimeOffset type, DateTimeOffset? value) : base(type, value, DateTimeFormatInfo.DefaultFormat) { }
    }
}
