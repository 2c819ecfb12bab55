/*
 * Wraps a Chromeleon date-time value. Value reads straight from the adaptee and writes through
 * SetPropertyValue. CmType returns the SDK wrapper of the adaptee's Chromeleon type, and Validate
 * checks a candidate against that Chromeleon date-time type.
 */
namespace Brimerel.Chromeleon.Sdk.Types {
  using System;
  using Dionex.Chromeleon.Common.DataTypes;
  using log4net;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Brimerel.Chromeleon.Sdk.Common;

  internal class DateTimeValue : NotificationAdapterItem<Dionex.Chromeleon.Common.DataTypes.IDateTimeValue>, Brimerel.Chromeleon.Sdk.Interfaces.Types.IDateTimeValue {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(DateTimeValue));

    public DateTimeValue(Dionex.Chromeleon.Common.DataTypes.IDateTimeValue adaptee) : base(adaptee) {
    }

    public DateTime? Value {
      get { return Adaptee.Value; }
      set { SetPropertyValue(value, () => Value, newValue => Adaptee.Value = newValue); }
    }

    /// <summary>
    /// Null when the adaptee has no Chromeleon type or when its wrapper is not a date-time type.
    /// </summary>
    public Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeDateTime CmType => Adaptee.ChromeleonType != null ? TypeCache.GetSdkWrapper(Adaptee.ChromeleonType) as Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeDateTime : null;

    public IValidationResult Validate(DateTime? value) {
      var dateTimeMeta = Adaptee.ChromeleonType as Dionex.Chromeleon.Common.DataTypes.ITypeDateTime;
      // Without a Chromeleon date-time type, the failure is logged and an unknown-error result is
      // returned instead of throwing.
      if (dateTimeMeta == null) {
        s_Logger.Error("Invalid internal type - unable to validate");
        return ValidationResult.FromUnknownError();
      }

      var result = TypeDateTimeHelper.CheckValue(dateTimeMeta, value);
      return new ValidationResult(result);
    }

    public override string ToString() {
      // Text formatting is left entirely to the adaptee.
      return Adaptee.ToString();
    }
  }
}
