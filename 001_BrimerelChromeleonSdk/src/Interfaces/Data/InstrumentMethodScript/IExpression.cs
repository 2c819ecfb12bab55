/*
 * Declares a step's parameter expression, which is set or read as text under parse and format
 * options, or as a double or string value, and has a validation state.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;

    /// <summary>
    /// The parameter expression of a step.
    /// </summary>
    public interface IExpression
    {
        IValidationResult ValidationState { get; }
        /// <summary>
        /// TrySet returns a validation result, while Set takes the same arguments and returns
        /// nothing.
        /// </summary>
        IValidationResult TrySet(string expression, ExpressionParseOptions parseOptions);
        void Set(string expression, ExpressionParseOptions parseOptions);
        string ToString(ExpressionFormatOptions formatOptions);
        double? ValueAsDouble { get; set; }
        string ValueAsString { get; set; }
        bool ValueIsDouble { get; }
        bool ValueIsString { get; }
    }
}
