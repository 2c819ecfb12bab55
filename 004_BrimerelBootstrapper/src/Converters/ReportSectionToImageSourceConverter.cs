/*
 * Turns a report section into a small stock icon, using the classification from the base class. A
 * null identifier means no image.
 */
using System;
using System.Globalization;

using Brimerel.Bootstrapper.WpfHelper.StockIcons;
using System.Windows;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class ReportSectionToImageSourceConverter : ReportSectionSourceConverterBase
    {
        #region Overrides
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                StockIconIdentifier? stockIdentifier = Convert(value);

                // A failure while building the icon is logged by the catch and also gives null.
                return (stockIdentifier == null) ? null : new StockIcon((StockIconIdentifier)stockIdentifier, StockIconOptions.Small).Bitmap;
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting BaResult", exception);

                return null;
            }
        }
        #endregion
    }
}
