namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a string type custom field.
    /// </summary>
    public interface IStringCustomField : ICustomField
    {
        /// <summary>
        /// A reference type, so null and the empty string are distinct values to validate.
        /// </summary>
        string Value { get; set; }

        IValidationResult Validate(string value);
    }
}
