/*
 * Wraps a Chromeleon custom field value that holds a date and time. Value reads and writes the
 * adaptee's date-time value, with writes passing through SetPropertyValue, and throws an
 * SdkException when the adaptee holds another kind of value. Validate walks from the field
 * definition to its Chromeleon date-time type and checks the candidate there, logging and
 * returning an unknown-error result at any step that does not fit. ToString formats with the
 * field's date-time type when one is available.
 */
using System;

namespace Brimerel.Chromeleon.Sdk.Types {
  using Dionex.Chromeleon.Data;
  using log4net;
  using Brimerel.Chromeleon.Sdk.Interfaces.Data;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Brimerel.Chromeleon.Sdk.Interfaces.Common;
  using Brimerel.Chromeleon.Sdk.Properties;
  using Brimerel.Chromeleon.Sdk.Utilities;
  using Common;
  using Dionex.Chromeleon.Common.DataTypes;

  internal class DateTimeCustomField : NotificationAdapterItem<ICustomFieldValue>, IDateTimeCustomField {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(DateTimeCustomField));

    private IFieldDefinition m_FieldDefinitionAdapter;

    private readonly ISupportCustomFields m_SupportCustomFields;

    public DateTimeCustomField(ISupportCustomFields supportCustomFields, ICustomFieldValue adaptee) : base(adaptee) {
      m_SupportCustomFields = supportCustomFields;
    }

    public DateTime? Value {
      get {
        if (!(Adaptee.Value is Dionex.Chromeleon.Common.DataTypes.IDateTimeValue value)) throw new SdkException(Resources.InternalError);
        return value.Value;
      }
      set {
        SetPropertyValue(value, () => Value, newValue => {
          if (!(Adaptee.Value is Dionex.Chromeleon.Common.DataTypes.IDateTimeValue val))
            throw new SdkException(Resources.InternalError);
          val.Value = value;
        });
      }
    }

    public IValidationResult Validate(DateTime? value) {
      // The definition must be a date-time field definition, and its CmType must be a type adapter
      // wrapping a Chromeleon date-time type.
      if (!(Definition is IDateTimeFieldDefinition dateTimeDefinition)) {
        s_Logger.Error("Wrong field definition - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      if (!(dateTimeDefinition.CmType is ITypeAdapter typeAdapter)) {
        s_Logger.Error("No type adapter - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      if (!(typeAdapter.Adaptee is Dionex.Chromeleon.Common.DataTypes.ITypeDateTime dateTimeAdapter)) {
        s_Logger.Error("Invalid internal type - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      var result = TypeDateTimeHelper.CheckValue(dateTimeAdapter, value);
      return new ValidationResult(result);
    }

    public IFieldDefinition Definition {
      get {
        // With a custom fields source, the source's definition for the field's short name wins.
        // The cached adapter is cleared on every such read, so it is generated again if the source
        // returns none.
        if (m_SupportCustomFields != null) {
          m_FieldDefinitionAdapter = null;

          var fieldDefinition = m_SupportCustomFields.GetFieldDefinition(Adaptee.CustomField.ShortName);
          if (fieldDefinition != null)
            return fieldDefinition;
        }

        // Without a source, or when the source returns null, the adapter generated from the custom
        // field is cached and reused.
        return m_FieldDefinitionAdapter ?? (m_FieldDefinitionAdapter = Adaptee.CustomField.GenerateAdapter());
      }
    }

    public override string ToString() {
      if (Adaptee.CustomField != null && Adaptee.Value != null) {
        // Needs a custom field, a value and a date-time type definition; if any is absent, the
        // base string is returned.
        if (Adaptee.CustomField.TypeDefinition is Dionex.Chromeleon.Common.DataTypes.ITypeDateTime meta) {
          return TypeDateTimeHelper.ToString(meta, Value, Adaptee.Value.DefaultFormatInfo);
        }
      }

      return base.ToString();
    }
  }
}
