namespace Brimerel.Bootstrapper.Utilities
{
    using System;

    using static ChromeleonBa;

    /// <summary>
    /// A helper for localization.
    /// </summary>
    internal static class LocalizationHelper
    {
        /// <summary>
        /// Formats the supplied string.
        /// </summary>
        /// <param name="stringResource">String resource to be formatted</param>
        /// <param name="args">Optional parameters for the format string</param>
        /// <returns>A localized display string</returns>
        internal static string FormatLocalized(this string stringResource, params object[] args)
        {
            // Never throws for a malformed resource or a mismatch between placeholders and
            // arguments. In those cases the raw resource text is returned instead.
            try
            {
                return string.Format(stringResource, args);
            }
            catch (Exception e)
            {
                Logger.LogError("Error formatting resource string, returning unformatted string instead", e);
                return stringResource;
            }
        }
    }
}
