namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// Result of an expression validation.
    /// </summary>
    public interface ExpressionValidationResult
    {
        /// <summary>
        /// Gets a value indicating whether the expression is valid(true) or not (false).
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets the error that occured during the validation (if invalid expression).
        /// </summary>
        string ErrorMessage { get; }
    }
}
