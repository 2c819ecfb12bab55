/*
 * Wraps a Chromeleon date-time-with-offset value. Value reads straight from the adaptee and writes
 * through SetPropertyValue. CmType gives the SDK wrapper of the adaptee's Chromeleon type, while
 * Validate checks a candidate directly against that Chromeleon type.
 */
namespace Brimerel.Chromeleon.Sdk.Types {
  using System;
  using Dionex.Chromeleon.Common.DataTypes;
  using log4net;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Common;

  internal class DateTimeOffsetValue : NotificationAdapterItem<Dionex.Chromeleon.Common.DataTypes.IDateTimeOffsetValue>, Brimerel.Chromeleon.Sdk.Interfaces.Types.IDateTimeOffsetValue {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(DateTimeOffsetValue));

    public DateTimeOffsetValue(Dionex.Chromeleon.Common.DataTypes.IDateTimeOffsetValue adaptee) : base(adaptee) {
    }

    public DateTimeOffset? Value {
      get { return Adaptee.Value; }
      set { SetPropertyValue(value, () => Value, (newValue => Adaptee.Value = newValue)); }
    }

    /// <summary>
    /// Null when the adaptee has no Chromeleon type or when its wrapper is not a date-time-offset
    /// type.
    /// </summary>
    public Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeDateTimeOffset CmType => Adaptee.ChromeleonType != null ? TypeCache.GetSdkWrapper(Adaptee.ChromeleonType) as Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeDateTimeOffset : null;

    public IValidationResult Validate(DateTimeOffset? value) {
      var dateTimeMeta = Adaptee.ChromeleonType as Dionex.Chromeleon.Common.DataTypes.ITypeDateTimeOffset;
      // Without a Chromeleon date-time-offset type, the failure is logged and an unknown-error
      // result is returned instead of throwing.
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
