using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace Brimerel.Bootstrapper.Converters
{
    /// <summary>
    /// Class to convert the Window caption into capital letters.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
        Justification = "Instantiated in XAML")]
    public sealed class WindowCaptionConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the value to a displayable text.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives an empty caption rather than the text "null".
            if (value == null)
                return string.Empty;

            // Uppercase the caption but put the bundle short version name back in its own casing,
            // e.g. "Setup v2.1b" with name "v2.1b" becomes "SETUP v2.1b". Empty or blank names
            // skip this, since String.Replace rejects an empty search string.
            if (!string.IsNullOrWhiteSpace(ChromeleonBa.Burn.BundleShortVersionName))
                return
                    value.ToString().ToUpperInvariant().Replace(ChromeleonBa.Burn.BundleShortVersionName.ToUpperInvariant(),
                                                                ChromeleonBa.Burn.BundleShortVersionName);
            // The invariant culture is used and the culture argument is ignored.
            return value.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Converts back and it is not supported by this converter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException">
        /// The converter is only for uppercase the window caption.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is for one-way bindings only.
            throw new NotSupportedException();
        }

        #endregion
    }
}
