/*
 * Holds an optional concentration level value with its definition and a validation method.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    public interface IConcentrationLevel
    {
        IConcentrationLevelDefinition Definition { get; }

        double? Value { get; set; }

        IValidationResult Validate(double? value);
    }
}
