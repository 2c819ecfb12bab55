// Stand-in for the host's data types (Dionex.Chromeleon.Common.DataTypes): typed value definitions
// with a default, a range and discrete values, and their validation.
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;
    using System.Globalization;

    public interface IType
    {
        ParseResult Validate(object value, FormatInfo formatInfo);
    }

    public interface IUpdatableType
    {
        void Update(IType otherType);
    }

    public interface ITypeNumeric : IType
    {
        int Digits { get; }
        string DefaultUnit { get; }
        double? Default { get; }
        IRange<double> Range { get; }
        IDiscreteValueCollection<double> DiscreteValues { get; }
    }

    public interface ITypeString : IType
    {
        int MaxLength { get; }
        string Default { get; }
        IDiscreteValueCollection<string> DiscreteValues { get; }
    }

    public interface ITypeDateTime : IType
    {
        DateTime? Default { get; }
        IRange<DateTime> Range { get; }
        IDiscreteValueCollection<DateTime> DiscreteValues { get; }
    }

    public interface ITypeDateTimeOffset : IType
    {
        DateTimeOffset? Default { get; }
        IRange<DateTimeOffset> Range { get; }
        IDiscreteValueCollection<DateTimeOffset> DiscreteValues { get; }
    }

    /// <summary>Common part of the typed definitions; Update takes over another type's definition.</summary>
    public abstract class TypeBase<T> : IUpdatableType
    {
        protected TypeBase(IRange<T> range, IDiscreteValueCollection<T> discreteValues)
        {
            Range = range;
            DiscreteValues = discreteValues ?? new DiscreteValueCollection<T>();
        }

        public IRange<T> Range { get; protected set; }

        public IDiscreteValueCollection<T> DiscreteValues { get; protected set; }

        public virtual void Update(IType otherType)
        {
            var other = otherType as TypeBase<T>;
            if (other == null || other.GetType() != GetType())
            {
                throw new ArgumentException("The type to update from is of another kind.", nameof(otherType));
            }
            Range = other.Range;
            DiscreteValues = other.DiscreteValues;
            UpdateFrom(other);
        }

        protected abstract void UpdateFrom(TypeBase<T> other);
    }

    public class TypeNumeric : TypeBase<double>, ITypeNumeric
    {
        public TypeNumeric(Range<double> range, double? defaultValue, int digits, string unit, DiscreteValueCollection<double> discreteValues)
            : base(range, discreteValues)
        {
            Default = defaultValue;
            Digits = digits;
            DefaultUnit = unit;
        }

        public TypeNumeric(Range<double> range, double? defaultValue, int digits, string unit, bool allowNullValue, bool isValueReadOnly)
            : this(range, defaultValue, digits, unit, null)
        {
            AllowNullValue = allowNullValue;
            IsValueReadOnly = isValueReadOnly;
        }

        public int Digits { get; private set; }
        public string DefaultUnit { get; private set; }
        public double? Default { get; private set; }
        public bool AllowNullValue { get; private set; }
        public bool IsValueReadOnly { get; private set; }

        /// <summary>Equal definitions: the same range, default, digits and unit.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as ITypeNumeric;
            return other != null && other.Digits == Digits && other.DefaultUnit == DefaultUnit && other.Default == Default
                && (other.Range == null ? Range == null : Range != null && other.Range.Minimum == Range.Minimum && other.Range.Maximum == Range.Maximum);
        }

        public override int GetHashCode() => Digits ^ (DefaultUnit ?? string.Empty).GetHashCode() ^ Default.GetHashCode();

        public ParseResult Validate(object value, FormatInfo formatInfo)
        {
            if (value == null || value is double)
            {
                return TypeNumericHelper.CheckValue(this, (double?)value, formatInfo);
            }
            double parsed;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!double.TryParse(text, NumberStyles.Float, (formatInfo as NumericFormatInfo ?? NumericFormatInfo.DefaultFormat).Culture, out parsed))
            {
                return ParseResult.FromError(ParseError.InvalidFormat);
            }
            return TypeNumericHelper.CheckValue(this, parsed, formatInfo);
        }

        protected override void UpdateFrom(TypeBase<double> other)
        {
            var numeric = (TypeNumeric)other;
            Digits = numeric.Digits;
            DefaultUnit = numeric.DefaultUnit;
            Default = numeric.Default;
        }

        public override string ToString()
        {
            var text = string.Format(CultureInfo.InvariantCulture, "Numeric, {0} digits", Digits);
            if (!string.IsNullOrEmpty(DefaultUnit)) text += ", " + DefaultUnit;
            if (Range != null) text += string.Format(CultureInfo.InvariantCulture, ", [{0} .. {1}]", Range.Minimum, Range.Maximum);
            return text;
        }
    }

    public class TypeString : TypeBase<string>, ITypeString
    {
        public TypeString(int maxLength, string defaultValue, DiscreteValueCollection<string> discreteValues)
            : base(null, discreteValues)
        {
            MaxLength = maxLength;
            Default = defaultValue;
        }

        public int MaxLength { get; private set; }
        public string Default { get; private set; }

        public ParseResult Validate(object value, FormatInfo formatInfo)
        {
            string result;
            return TypeStringHelper.TryParse(this, value as string ?? (value == null ? null : value.ToString()), out result, formatInfo);
        }

        public ParseResult Validate(string value, StringFormatInfo formatInfo)
        {
            return Validate((object)value, formatInfo);
        }

        protected override void UpdateFrom(TypeBase<string> other)
        {
            var text = (TypeString)other;
            MaxLength = text.MaxLength;
            Default = text.Default;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "String, max. {0} characters", MaxLength);
        }
    }

    public class TypeDateTime : TypeBase<DateTime>, ITypeDateTime
    {
        public TypeDateTime(Range<DateTime> range, DateTime? defaultValue, DiscreteValueCollection<DateTime> discreteValues)
            : base(range, discreteValues)
        {
            Default = defaultValue;
        }

        public DateTime? Default { get; private set; }

        public ParseResult Validate(object value, FormatInfo formatInfo)
        {
            if (value != null && !(value is DateTime)) return ParseResult.FromError(ParseError.InvalidFormat);
            return TypeDateTimeHelper.CheckValue(this, (DateTime?)value);
        }

        protected override void UpdateFrom(TypeBase<DateTime> other)
        {
            Default = ((TypeDateTime)other).Default;
        }

        public override string ToString()
        {
            return "DateTime";
        }
    }

    public class TypeDateTimeOffset : TypeBase<DateTimeOffset>, ITypeDateTimeOffset
    {
        public TypeDateTimeOffset(Range<DateTimeOffset> range, DateTimeOffset? defaultValue, DiscreteValueCollection<DateTimeOffset> discreteValues)
            : base(range, discreteValues)
        {
            Default = defaultValue;
        }

        public DateTimeOffset? Default { get; private set; }

        public ParseResult Validate(object value, FormatInfo formatInfo)
        {
            if (value != null && !(value is DateTimeOffset)) return ParseResult.FromError(ParseError.InvalidFormat);
            return TypeDateTimeHelper.CheckValue(this, (DateTimeOffset?)value);
        }

        protected override void UpdateFrom(TypeBase<DateTimeOffset> other)
        {
            Default = ((TypeDateTimeOffset)other).Default;
        }

        public override string ToString()
        {
            return "DateTimeOffset";
        }
    }
}
