/*
 * Holds an optional date-time-offset value with its type description and a Validate method taking
 * a candidate value.
 */
using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Value of a DateTime 
    /// </summary>
    public interface IDateTimeOffsetValue
    {
        DateTimeOffset? Value { get; set; }

        ITypeDateTimeOffset CmType { get; }

        IValidationResult Validate(DateTimeOffset? value);
    }
}
