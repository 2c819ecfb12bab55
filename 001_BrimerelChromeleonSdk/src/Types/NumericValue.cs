/*
 * Exposes a numeric value from the wrapped value object, with change notification on writes and
 * validation against the value's own numeric type. Reads go straight to the adaptee, and writes
 * pass through SetPropertyValue with SetAdapteeValue as the final step. Validate checks candidates
 * through TypeNumericHelper using the adaptee's default format info.
 */
using System.Linq.Expressions;
using log4net;
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class NumericValue : NotificationAdapterItem<Dionex.Chromeleon.Common.DataTypes.INumericValue>, Interfaces.Types.INumericValue
    {
        public NumericValue(Dionex.Chromeleon.Common.DataTypes.INumericValue adaptee)
            : base(adaptee)
        {
        }

        #region INumericValue Members

        public double? Value
        {
            get { return Adaptee.Value; }
            set { SetPropertyValue(value, () => Value, SetAdapteeValue); }
        }

        public Interfaces.Types.ITypeNumeric CmType
        {
            // Null when the value has no type or its cached wrapper is not a numeric type adapter.
            get { return Adaptee.ChromeleonType != null ? Adaptee.ChromeleonType.GetSdkWrapper() as Interfaces.Types.ITypeNumeric : null; }
        }

        public IValidationResult Validate(double? value)
        {
            var numericType = Adaptee.ChromeleonType as Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;

            // A non-numeric underlying type is logged and reported as an unknown error rather than
            // thrown.
            if (numericType == null)
            {
                s_Logger.Error("Invalid internal type - unable to validate");

                return ValidationResult.FromUnknownError();
            }

            var parseResult = TypeNumericHelper.CheckValue(numericType, value, Adaptee.DefaultFormatInfo);

            // An InvalidValue result from CheckValue is reported to callers as MissingValue; every
            // other result passes through unchanged.
            if (parseResult.Error == ParseError.InvalidValue)
            {
                parseResult = ParseResult.FromError(ParseError.MissingValue);
            }

            return new ValidationResult(parseResult);
        }

        #endregion

        public override string ToString()
        {
            return Adaptee.ToString();
        }

        private void SetAdapteeValue(double? newValue)
        {
            Adaptee.Value = newValue;
        }

        #region Private Members

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(NumericValue));

        #endregion
    }
}
