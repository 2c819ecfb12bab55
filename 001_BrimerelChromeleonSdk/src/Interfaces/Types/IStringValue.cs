/*
 * Holds a string value, its string type and a validator.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    public interface IStringValue
    {
        string Value { get; set; }

        ITypeString CmType { get; }

        IValidationResult Validate(string value);
    }
}
