namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a numeric custom field.
    /// </summary>
    public interface INumericCustomField : ICustomField
    {
        /// <summary>
        /// Nullable; Validate takes the candidate so it can be checked before it is assigned.
        /// </summary>
        double? Value { get; set; }

        IValidationResult Validate(double? value);
    }
}
