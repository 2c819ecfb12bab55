namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// A result returned from an instance that implements <see cref="ITypeString"/> and <see cref="ITypeNumeric"/> and their validate methods.
    /// </summary>
    public interface IValidationResult
    {
        /// <summary>
        /// Whether the validation succeeded or not.
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        string ErrorMessage { get; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        ValidationError Error { get; }
    }

    /// <summary>
    /// Defines possible errors that may occur during validation.
    /// </summary>
    public enum ValidationError
    {
        /// <summary>
        /// No error occurred.
        /// </summary>
        None,

        /// <summary>
        /// An empty string was supplied.
        /// </summary>
        EmptyString,

        /// <summary>
        /// A null value was supplied.
        /// </summary>
        NullValue,

        /// <summary>
        /// The range was not within bounds.
        /// </summary>
        OutOfRange,

        /// <summary>
        /// The number of digits was too large.
        /// </summary>
        TooManyDigits,

        /// <summary>
        /// An unknown unit was specified.
        /// </summary>
        UnknownUnit,

        /// <summary>
        /// An invalid combination of units was specified.
        /// </summary>
        UnitNotConvertible,

        /// <summary>
        /// An unknown error occurred during validation.
        /// </summary>
        Unknown
    }
}
