/*
 * Holds an optional numeric value, its numeric type and a validator.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    public interface INumericValue
    {
        double? Value { get; set; }

        ITypeNumeric CmType { get; }

        IValidationResult Validate(double? value);
    }
}
