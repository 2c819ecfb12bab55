/*
 * WPF value converter that turns a blocker severity into a small stock system icon bitmap.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.WpfHelper.StockIcons;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class BlockerSeverityToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value is treated as Warning. A non-null value of another type makes the
                // cast throw, and the catch turns that into no image.
                BlockerSeverity severity = (BlockerSeverity?)value ?? BlockerSeverity.Warning;

                // Application is the fallback icon for any severity that has no case in the switch
                // below.
                var identifier = StockIconIdentifier.Application;

                switch (severity)
                {
                case BlockerSeverity.Error:
                case BlockerSeverity.Fatal:
                    identifier = StockIconIdentifier.Error;
                    break;

                case BlockerSeverity.Warning:
                    identifier = StockIconIdentifier.Warning;
                    break;

                case BlockerSeverity.Information:
                    identifier = StockIconIdentifier.Info;
                    break;
                }

                return new StockIcon(identifier, StockIconOptions.Small).Bitmap;
            }
            catch (Exception exception)
            {
                // Any failure, including building the icon, is logged and yields null, so the
                // binding shows no image instead of raising.
                ChromeleonBa.Logger.LogError("Error converting blocker severity", exception);

                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
