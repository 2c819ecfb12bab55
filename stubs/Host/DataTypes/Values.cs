// Stand-in for the host's data types (Dionex.Chromeleon.Common.DataTypes): values that carry their
// type; setting Value checks it against the type, UncheckedValue does not.
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;

    public interface IValue : System.ComponentModel.INotifyPropertyChanged
    {
        IType ChromeleonType { get; }
        FormatInfo DefaultFormatInfo { get; }
        object BindingValue { get; }
        string ToString(FormatInfo formatInfo);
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

        private T m_Value;

        /// <summary>Sets the value without checking it against the type; a change raises PropertyChanged for Value and BindingValue.</summary>
        public T UncheckedValue
        {
            get { return m_Value; }
            set
            {
                if (Equals(m_Value, value)) return;
                m_Value = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("BindingValue"));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value written in the format's culture, or invariant where the format asks for it.</summary>
        public virtual string ToString(FormatInfo formatInfo)
        {
            var culture = formatInfo == null || formatInfo.CultureInvariant ? System.Globalization.CultureInfo.InvariantCulture : formatInfo.Culture;
            return BindingValue == null ? string.Empty : Convert.ToString(BindingValue, culture);
        }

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
