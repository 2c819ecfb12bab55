namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// Result of a validation
    /// </summary>
    public interface IValidationResult
    {
        bool IsValid { get; }

        /// <summary>
        /// Text describing the validation outcome, read together with IsValid.
        /// </summary>
        string ErrorMessage { get; }
    }
}
