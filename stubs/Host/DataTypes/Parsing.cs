// Stand-in for the host's data types (Dionex.Chromeleon.Common.DataTypes): checking and formatting
// of values against their type.
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;
    using System.Globalization;

    public enum ParseError
    {
        NoError,
        EmptyString,
        NullValue,
        ValueOutOfRange,
        TooManyDigits,
        UnknownUnit,
        IncompatibleUnit,
        InvalidValue,
        InvalidFormat,
        MissingValue,
        Missing,
        NoValueError,
        MinMaxValueViolation,
        OutOfRange,
        ValidationUnknownError
    }

    public class ParseResult
    {
        private ParseResult(ParseError error, string errorMessage)
        {
            Error = error;
            ErrorMessage = errorMessage;
        }

        public static readonly ParseResult Ok = new ParseResult(ParseError.NoError, string.Empty);

        public ParseError Error { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool Success => Error == ParseError.NoError;

        public static ParseResult FromError(ParseError error)
        {
            return error == ParseError.NoError ? Ok : new ParseResult(error, MessageOf(error));
        }

        public static ParseResult FromError(ParseError error, string errorMessage)
        {
            return new ParseResult(error, errorMessage);
        }

        private static string MessageOf(ParseError error)
        {
            switch (error)
            {
                case ParseError.EmptyString: return "The value is empty.";
                case ParseError.NullValue: return "The value is missing.";
                case ParseError.ValueOutOfRange:
                case ParseError.OutOfRange:
                case ParseError.MinMaxValueViolation: return "The value is out of range.";
                case ParseError.TooManyDigits: return "The value has too many digits.";
                case ParseError.UnknownUnit: return "The unit is unknown.";
                case ParseError.IncompatibleUnit: return "The unit cannot be converted.";
                case ParseError.InvalidFormat: return "The value has an invalid format.";
                case ParseError.InvalidValue: return "The value is invalid.";
                case ParseError.Missing:
                case ParseError.MissingValue:
                case ParseError.NoValueError: return "No value is given.";
                default: return "The value could not be validated.";
            }
        }
    }

    /// <summary>How values are written and read.</summary>
    public abstract class FormatInfo : ICloneable
    {
        protected FormatInfo(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }

        /// <summary>When set, values are written with the invariant culture whatever Culture says.</summary>
        public bool CultureInvariant { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class NumericFormatInfo : FormatInfo
    {
        public NumericFormatInfo(CultureInfo culture) : base(culture) { }

        public static readonly NumericFormatInfo DefaultFormat = new NumericFormatInfo(CultureInfo.InvariantCulture);
    }

    public class StringFormatInfo : FormatInfo
    {
        public StringFormatInfo(CultureInfo culture) : base(culture) { }

        public static readonly StringFormatInfo DefaultFormat = new StringFormatInfo(CultureInfo.InvariantCulture);
    }

    public class DateTimeFormatInfo : FormatInfo
    {
        public DateTimeFormatInfo(CultureInfo culture) : base(culture) { }

        public static readonly DateTimeFormatInfo DefaultFormat = new DateTimeFormatInfo(CultureInfo.InvariantCulture);
    }

    public static class TypeNumericHelper
    {
        /// <summary>No value gives NoValueError; then the digits and the range are checked.</summary>
        public static ParseResult CheckValue(ITypeNumeric type, double? value, FormatInfo formatInfo)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!value.HasValue) return ParseResult.FromError(ParseError.NoValueError);
            var number = value.Value;
            if (double.IsNaN(number) || double.IsInfinity(number)) return ParseResult.FromError(ParseError.InvalidValue);
            if (type.Digits >= 0 && type.Digits <= 15)
            {
                var rounded = Math.Round(number, type.Digits);
                if (Math.Abs(rounded - number) > Math.Abs(number) * 1e-12 + 1e-15) return ParseResult.FromError(ParseError.TooManyDigits);
            }
            if (type.Range != null && (number < type.Range.Minimum || number > type.Range.Maximum))
            {
                return ParseResult.FromError(ParseError.ValueOutOfRange);
            }
            return ParseResult.Ok;
        }

        public static string ToString(ITypeNumeric type, double? value, FormatInfo formatInfo)
        {
            if (!value.HasValue) return string.Empty;
            var culture = formatInfo != null ? formatInfo.Culture : CultureInfo.InvariantCulture;
            var text = value.Value.ToString("F" + Math.Max(0, type.Digits), culture);
            return string.IsNullOrEmpty(type.DefaultUnit) ? text : text + " " + type.DefaultUnit;
        }
    }

    public static class TypeStringHelper
    {
        /// <summary>A null string gives NullValue; longer than MaxLength is out of range.</summary>
        public static ParseResult TryParse(ITypeString type, string value, out string result, FormatInfo formatInfo)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            result = null;
            if (value == null) return ParseResult.FromError(ParseError.NullValue);
            if (value.Length > type.MaxLength) return ParseResult.FromError(ParseError.ValueOutOfRange);
            result = value;
            return ParseResult.Ok;
        }

        public static string ToString(ITypeString type, string value, FormatInfo formatInfo)
        {
            return value ?? string.Empty;
        }
    }

    public static class TypeDateTimeHelper
    {
        public static ParseResult CheckValue(ITypeDateTime type, DateTime? value)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!value.HasValue) return ParseResult.FromError(ParseError.NoValueError);
            if (type.Range != null && (value.Value < type.Range.Minimum || value.Value > type.Range.Maximum))
            {
                return ParseResult.FromError(ParseError.ValueOutOfRange);
            }
            return ParseResult.Ok;
        }

        public static ParseResult CheckValue(ITypeDateTimeOffset type, DateTimeOffset? value)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!value.HasValue) return ParseResult.FromError(ParseError.NoValueError);
            if (type.Range != null && (value.Value < type.Range.Minimum || value.Value > type.Range.Maximum))
            {
                return ParseResult.FromError(ParseError.ValueOutOfRange);
            }
            return ParseResult.Ok;
        }

        public static string ToString(ITypeDateTime type, DateTime? value, FormatInfo formatInfo)
        {
            var culture = formatInfo != null ? formatInfo.Culture : CultureInfo.InvariantCulture;
            return value.HasValue ? value.Value.ToString(culture) : string.Empty;
        }
    }
}
