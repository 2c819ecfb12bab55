/*
 * Exposes a string value from the wrapped value object, with change notification on writes and
 * validation against the value's own string type. Writes go through SetPropertyValue with an
 * inline assignment to the adaptee. CmType returns the cached wrapper of the value's type when
 * that type is a string type.
 */
using System.Linq.Expressions;
using log4net;
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class StringValue : NotificationAdapterItem<Dionex.Chromeleon.Common.DataTypes.IStringValue>, Interfaces.Types.IStringValue
    {
        public StringValue(Dionex.Chromeleon.Common.DataTypes.IStringValue adaptee)
            : base(adaptee)
        {
        }

        #region IStringValue Members

        public string Value
        {
            get { return Adaptee.Value; }
            set { SetPropertyValue(value, () => Value, newValue => Adaptee.Value = newValue); }
        }

        public Interfaces.Types.ITypeString CmType
        {
            get { return Adaptee.ChromeleonType != null ? Adaptee.ChromeleonType.GetSdkWrapper() as Interfaces.Types.ITypeString : null; }
        }

        public IValidationResult Validate(string value)
        {
            var stringType = Adaptee.ChromeleonType as Dionex.Chromeleon.Common.DataTypes.ITypeString;
            // A non-string underlying type is logged and reported as an unknown error rather than
            // thrown.
            if (stringType == null)
            {
                s_Logger.Error("Invalid internal type - unable to validate");
                return ValidationResult.FromUnknownError();
            }

            string result;
            // Unlike the numeric and date-time checks, the parse result is returned unchanged; the
            // parsed string in result is not used.
            var parseResult = TypeStringHelper.TryParse(stringType, value, out result,
                Adaptee.DefaultFormatInfo);

            return new ValidationResult(parseResult);
        }

        #endregion

        public override string ToString()
        {
            return Adaptee.ToString();
        }

        private void SetAdapteeValue(string newValue)
        {
            Adaptee.Value = newValue;
        }

        #region Private Members

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(StringValue));

        #endregion
    }
}
