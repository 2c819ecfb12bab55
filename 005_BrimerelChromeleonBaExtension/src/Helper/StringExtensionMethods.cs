namespace Brimerel.Chromeleon.BaExtension.Helper
{
    /// <summary>
    /// String extension methods.
    /// </summary>
    internal static class StringExtensionMethods
    {
        /// <summary>
        /// Checks if all characters in both strings match (case-sensitive).
        /// </summary>
        /// <param name="first">First string.</param>
        /// <param name="second">Second string.</param>
        /// <returns><see langword="True"/> if first string is the same as second string; otherwise <see langword="false"/>.</returns>
        internal static bool IsMatch(this string first, string second)
        {
            // Ordinal comparison, so culture does not affect the result; two nulls compare equal.
            return string.Equals(first, second, global::System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Checks if all characters in both strings match (case-insensitive).
        /// </summary>
        /// <param name="first">First string.</param>
        /// <param name="second">Second string.</param>
        /// <returns><see langword="True"/> if first string is the same as second string; otherwise <see langword="false"/>.</returns>
        internal static bool IsMatchIgnoreCase(this string first, string second)
        {
            // Ordinal ignore-case avoids culture-specific casing rules; two nulls compare equal.
            return string.Equals(first, second, global::System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
