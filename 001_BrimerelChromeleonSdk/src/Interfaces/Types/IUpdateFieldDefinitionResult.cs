namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// A result returned when a field definition is updated.
    /// </summary>
    public interface IUpdateFieldDefinitionResult
    {
        /// <summary>
        /// Gets a value indicating whether the update succeeded.
        /// </summary>
        /// <value>
        /// <c>true</c> if the update succeeded; otherwise, <c>false</c>.
        /// </value>
        bool Successful { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        string ErrorMessage { get; }
    }
}
