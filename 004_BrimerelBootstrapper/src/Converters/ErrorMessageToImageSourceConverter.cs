/*
 * WPF value converter that picks a small stock icon for a report error message: the error icon
 * when it is vital, the warning icon otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Brimerel.Bootstrapper.ViewModels.CustomControls;
using Brimerel.Bootstrapper.WpfHelper.StockIcons;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class ErrorMessageToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                ReportSectionErrorMessage errorMessageViewModel = value as ReportSectionErrorMessage;

                // A value that is not a ReportSectionErrorMessage gives null, so no image is
                // shown. A failure while creating the icon is logged by the catch and also gives
                // null.
                return (errorMessageViewModel == null) ? null : new StockIcon(errorMessageViewModel.IsVital ? StockIconIdentifier.Error : StockIconIdentifier.Warning, StockIconOptions.Small).Bitmap;
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting ReportSectionErrorMessage", exception);

                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
