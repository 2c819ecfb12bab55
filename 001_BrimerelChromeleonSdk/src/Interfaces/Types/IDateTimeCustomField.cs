using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a DateTime custom field
    /// </summary>
    public interface IDateTimeCustomField : ICustomField
    {
        /// <summary>
        /// Nullable; Validate accepts null too, so an empty value can be checked.
        /// </summary>
        DateTime? Value { get; set; }

        IValidationResult Validate(DateTime? value);
    }
}
