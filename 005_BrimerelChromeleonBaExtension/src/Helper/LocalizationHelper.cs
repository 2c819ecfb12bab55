namespace Brimerel.Chromeleon.BaExtension.Helper
{
    /// <summary>
    /// Helper class to support localization.
    /// </summary>
    internal static class LocalizationHelper
    {
        /// <summary>
        /// Formats a localized string.
        /// </summary>
        /// <param name="stringResource">
        /// The string resource to format. Using this method to format a localized string ensures that it does not break in case
        /// there is a problem with format item alignment or indexing. (.NET exceptions are swallowed and the string resource
        /// returned instead of a formatted string.)
        /// </param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>Localized string.</returns>
        internal static string FormatLocalized(string stringResource, params object[] args)
        {
            // A malformed format item or index in a translated resource makes string.Format throw;
            // it is caught here so a broken translation cannot turn an error message into a second
            // exception.
            try
            {
                return string.Format(stringResource, args);
            }
            catch
            {
                return stringResource;
            }
        }
    }
}
