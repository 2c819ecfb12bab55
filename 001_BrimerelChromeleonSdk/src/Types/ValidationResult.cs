/*
 * Wraps a platform ParseResult as an SDK validation result, or builds an unknown-error result
 * directly through a factory method.
 */
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Types
{
    /// <summary>
    /// Turns a platform parse result into SDK form; Success is true only when the error is
    /// ValidationError.None.
    /// </summary>
    internal class ValidationResult : IValidationResult
    {
        public ValidationResult(ParseResult adaptee)
        {
            Error = adaptee.Error.GetSdkWrapper();
            // For Unknown errors the platform message is replaced by the SDK resource text, so
            // both ways of building a result give the same message for that case.
            ErrorMessage = Error != ValidationError.Unknown ? adaptee.ErrorMessage : Resources.ValidationUnknownError;
            Success = Error == ValidationError.None;
        }

        private ValidationResult()
        { }

        /// <summary>
        /// Uses the private constructor with an object initializer, which can set the private
        /// setters only from inside this class.
        /// </summary>
        public static ValidationResult FromUnknownError() => new ValidationResult
        {
            Error = ValidationError.Unknown,
            ErrorMessage = Resources.ValidationUnknownError,
            Success = false
        };

        public ValidationError Error { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool Success { get; private set; }
    }
}
