/*
 * WPF value converter that labels a report error message as an error or a warning, chosen by its
 * IsVital flag, using localized resource text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.ViewModels.CustomControls;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class ErrorMessageToErrorNameSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                ReportSectionErrorMessage errorMessageViewModel = value as ReportSectionErrorMessage;

                // Any value that is not a ReportSectionErrorMessage, including null, yields null.
                // Vital messages get the error label and all others the warning label.
                return (errorMessageViewModel == null) ? null : errorMessageViewModel.IsVital ? Resources.ErrorMessageError : Resources.ErrorMessageWarning;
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
