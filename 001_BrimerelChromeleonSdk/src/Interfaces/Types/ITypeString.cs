namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    using System.Collections.Generic;

    /// <content>
    /// An interface for string types.
    /// </content>
    public interface ITypeString
    {
        /// <summary>
        /// Gets the length of the maximum.
        /// </summary>
        /// <value>
        /// The length of the maximum.
        /// </value>
        int MaxLength { get; }

        /// <summary>
        /// Gets the discrete values.
        /// </summary>
        /// <value>
        /// The discrete values.
        /// </value>
        IEnumerable<IDiscreteValue<string>> DiscreteValues { get; }

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        string Default { get; }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>An <see cref="IValidationResult"/> which determines
        /// if the provided <paramref name="value"/> is an accepted value for the type instance.</returns>
        IValidationResult Validate(string value);
    }
}
