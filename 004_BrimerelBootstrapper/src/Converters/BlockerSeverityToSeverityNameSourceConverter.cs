/*
 * WPF value converter that maps a blocker severity to its localized display name. It groups Error
 * with Fatal, as the icon converter does. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Properties;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class BlockerSeverityToSeverityNameSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null counts as Warning. A value that is not a severity makes the cast throw, and
                // the catch logs it.
                BlockerSeverity severity = (BlockerSeverity?)value ?? BlockerSeverity.Warning;

                switch (severity)
                {
                case BlockerSeverity.Error:
                case BlockerSeverity.Fatal:
                    return Resources.BlockerSeverityError;

                case BlockerSeverity.Information:
                    return Resources.BlockerSeverityInformation;

                case BlockerSeverity.Warning:
                    return Resources.BlockerSeverityWarning;
                }
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting blocker severity", exception);
            }

            // Reached after a logged failure or for a severity without a case, which leaves the
            // binding with no text.
            return null;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
