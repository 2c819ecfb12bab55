/*
 * Extension methods compare strings ordinally, with or without case, and check whether an
 * attribute value is exactly "yes".
 */
namespace Brimerel.Bootstrapper.Utilities
{
    internal static class ComparisonExtensionMethods
    {
        #region Methods

        internal static bool IsMatch(this string first, string second)
        {
            return string.Equals(first, second, System.StringComparison.Ordinal);
        }

        internal static bool IsMatchIgnoreCase(this string first, string second)
        {
            return string.Equals(first, second, System.StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsYes(this string attributeValue)
        {
            // The match is ordinal and case-sensitive, so "Yes", "YES" and null all return false.
            return IsMatch(attributeValue, "yes");
        }

        #endregion
    }
}
