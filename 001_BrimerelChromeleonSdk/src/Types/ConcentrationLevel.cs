/*
 * Wraps a Chromeleon custom field value as a numeric concentration level. Its definition is looked
 * up by the custom field's short name in the collection passed to the constructor, and is cached
 * after the first read. The value is read and written through the adaptee's numeric value, with
 * writes going through SetPropertyValue. Validate checks a candidate number against the numeric
 * type behind the definition.
 */
namespace Brimerel.Chromeleon.Sdk.Types {
  using log4net;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Common;
  using Dionex.Chromeleon.Common.DataTypes;

  internal class ConcentrationLevel : NotificationAdapterItem<Dionex.Chromeleon.Data.ICustomFieldValue>, IConcentrationLevel {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ConcentrationLevel));

    private readonly IConcentrationLevelDefinitionCollection m_ConcentrationLevelDefinitionCollection;

    private IConcentrationLevelDefinition m_ConcentrationLevelDefinitionAdapter;

    public ConcentrationLevel(IConcentrationLevelDefinitionCollection concLevelDefinitionCollection, Dionex.Chromeleon.Data.ICustomFieldValue adaptee)
      : base(adaptee) {
      m_ConcentrationLevelDefinitionCollection = concLevelDefinitionCollection;
    }

    public IConcentrationLevelDefinition Definition {
      get {
        // Cached after the first lookup, so a later change to the field's short name or to the
        // collection is not picked up.
        if (m_ConcentrationLevelDefinitionAdapter == null) {
          m_ConcentrationLevelDefinitionAdapter = m_ConcentrationLevelDefinitionCollection[Adaptee.CustomField.ShortName];
        }
        return m_ConcentrationLevelDefinitionAdapter;
      }
    }

    public double? Value {
      get {
        // Both the getter and the setter throw InvalidOperationException when the adaptee holds a
        // value that is not numeric.
        if (!(Adaptee.Value is Dionex.Chromeleon.Common.DataTypes.INumericValue val)) throw new System.InvalidOperationException();
        return val.Value;
      }
      set { SetPropertyValue(value, () => Value, newValue => { if (!(Adaptee.Value is Dionex.Chromeleon.Common.DataTypes.INumericValue val)) throw new System.InvalidOperationException(); val.Value = value; }); }
    }

    public IValidationResult Validate(double? value) {
      // Validation needs the definition's SDK type to be a type adapter wrapping a Chromeleon
      // numeric type. Otherwise the failure is logged and an unknown-error result is returned
      // instead of throwing.
      if (!(Definition.CmType is ITypeAdapter typeAdapter)) {
        s_Logger.Error("No type adapter - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      if (!(typeAdapter.Adaptee is Dionex.Chromeleon.Common.DataTypes.ITypeNumeric numericType)) {
        s_Logger.Error("Invalid internal type - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      var result = TypeNumericHelper.CheckValue(numericType, value, Adaptee.Value.DefaultFormatInfo);
      // A Missing error from the numeric check is reported as InvalidFormat; every other result
      // passes through unchanged.
      if (result.Error == ParseError.Missing) result = ParseResult.FromError(ParseError.InvalidFormat);
      return new ValidationResult(result);
    }
  }
}
