namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    using System.Collections.Generic;

    /// <summary>
    /// An interface for numeric types.
    /// </summary>
    public interface ITypeNumeric
    {
        /// <summary>
        /// Gets the digits.
        /// </summary>
        /// <value>
        /// The digits.
        /// </value>
        int Digits { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        string Unit { get; }

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        double? Default { get; }

        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        IRange<double> Range { get; }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>An <see cref="IValidationResult"/> which determines
        /// if the provided <paramref name="value"/> is an accepted value for the type instance.</returns>
        IValidationResult Validate(double? value);

        /// <summary>
        /// Gets the discrete values.
        /// </summary>
        /// <value>
        /// The discrete values.
        /// </value>
        IEnumerable<IDiscreteValue<double>> DiscreteValues { get; }
    }
}
