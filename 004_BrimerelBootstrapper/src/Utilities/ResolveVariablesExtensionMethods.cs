namespace Brimerel.Bootstrapper.Utilities
{
    using static ChromeleonBa;

    /// <summary>
    /// Extension methods of string.
    /// </summary>
    internal static class ResolveVariablesExtensionMethods
    {
        /// <summary>
        /// Tests if the condition is false.
        /// </summary>
        /// <param name="value">Condition</param>
        /// <returns>true if the condition is set and false</returns>
        internal static bool ConditionIsFalse(this string value)
        {
            // Plain negation, so a null or blank condition counts as true and this returns false.
            return !value.ConditionIsTrue();
        }

        /// <summary>
        /// Tests if the condition is true.
        /// </summary>
        /// <param name="value">Condition</param>
        /// <returns>true if the condition is true or empty</returns>
        internal static bool ConditionIsTrue(this string value)
        {
            // Null or blank conditions are treated as true without asking Burn.
            return string.IsNullOrWhiteSpace(value) ? true : Burn.EvaluateCondition(value);
        }

        /// <summary>
        /// Returns the string value of the variable
        /// </summary>
        /// <param name="value">The name of the variable</param>
        /// <returns>the formatted string</returns>
        internal static string Format(this string value)
        {
            // Null or blank input returns an empty string instead of being passed to Burn.
            return !string.IsNullOrWhiteSpace(value) ? Burn.Variables.FormatString(value) : string.Empty;
        }
    }
}
