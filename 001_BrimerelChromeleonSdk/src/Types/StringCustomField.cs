/*
 * Presents one string-typed custom field value together with its field definition and validation.
 * Value reads and writes go through the inner string value of the wrapped custom field value, and
 * they throw SdkException when that inner value is not a string. Definition prefers the definition
 * supplied by the owning object, looked up by the field's short name. Otherwise it builds and
 * keeps an adapter from the custom field itself. Validate follows Definition to its type adapter
 * and on to the underlying string type, so it depends on that lookup succeeding.
 */
using System.Linq.Expressions;
using log4net;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class StringCustomField : NotificationAdapterItem<ICustomFieldValue>, IStringCustomField
    {
        #region Public Members

        /// <summary>
        /// supportCustomFields may be null; Definition then always uses the locally generated
        /// adapter.
        /// </summary>
        public StringCustomField(ISupportCustomFields supportCustomFields, ICustomFieldValue adaptee)
            : base(adaptee)
        {
            m_SupportCustomFields = supportCustomFields;
        }

        public string Value
        {
            get
            {
                var stringValue = Adaptee.Value as Dionex.Chromeleon.Common.DataTypes.IStringValue;
                if (stringValue == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                return stringValue.Value;
            }
            set
            {
                // The write goes through SetPropertyValue together with the property expression,
                // and the inner string value is checked again at write time.
                SetPropertyValue(value, () => Value, newValue =>
                {
                    var stringValue = Adaptee.Value as Dionex.Chromeleon.Common.DataTypes.IStringValue;
                    if (stringValue == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    stringValue.Value = value;
                });
            }
        }

        public IValidationResult Validate(string value)
        {
            // Each step of the chain from definition to underlying string type is checked. The
            // first missing link is logged and returned as an unknown error instead of throwing.
            var stringDefintion = Definition as IStringFieldDefinition;
            if (stringDefintion == null)
            {
                s_Logger.Error("Wrong field definition - unable to validate");
                return ValidationResult.FromUnknownError();
            }

            var adapter = stringDefintion.CmType as ITypeAdapter;
            if (adapter == null)
            {
                s_Logger.Error("No type adapter - unable to validate");
                return ValidationResult.FromUnknownError();
            }

            var stringType = adapter.Adaptee as Dionex.Chromeleon.Common.DataTypes.ITypeString;
            if (stringType == null)
            {
                s_Logger.Error("Invalid internal type - unable to validate");
                return ValidationResult.FromUnknownError();
            }

            var stringValue = Adaptee.Value as Dionex.Chromeleon.Common.DataTypes.IStringValue;
            if (stringValue == null)
            {
                s_Logger.Error("Invalid internal value - unable to validate");
                return ValidationResult.FromUnknownError();
            }

            string result;
            // Only the parse outcome is used; the parsed string in result is discarded.
            var parseResult = TypeStringHelper.TryParse(stringType, value, out result,
                stringValue.DefaultFormatInfo);

            return new ValidationResult(parseResult);
        }

        public IFieldDefinition Definition
        {
            get
            {
                // While an owner is present, the locally kept adapter is cleared on every read.
                // The owner's current definition wins whenever it has one, and the fallback
                // adapter is rebuilt otherwise.
                if (m_SupportCustomFields != null)
                {
                    m_FieldDefinitionAdapter = null;

                    var fieldDef = m_SupportCustomFields.GetFieldDefinition(Adaptee.CustomField.ShortName);
                    if (fieldDef != null)
                    {
                        return fieldDef;
                    }
                }

                return m_FieldDefinitionAdapter ??
                       (m_FieldDefinitionAdapter = TypeExtensions.GenerateAdapter(Adaptee.CustomField));
            }
        }

        public override string ToString()
        {
            // Formatting through the string type needs both the custom field and a value. Without
            // them, or when the field type is not a string type, the base text is returned.
            if (Adaptee.CustomField != null && Adaptee.Value != null)
            {
                var type = Adaptee.CustomField.TypeDefinition as Dionex.Chromeleon.Common.DataTypes.ITypeString;
                if (type != null)
                {
                    return TypeStringHelper.ToString(type, Value, Adaptee.Value.DefaultFormatInfo);
                }
            }

            return base.ToString();
        }

        #endregion

        #region Private Members

        private IFieldDefinition m_FieldDefinitionAdapter;
        private readonly ISupportCustomFields m_SupportCustomFields;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(StringCustomField));

        #endregion
    }
}
