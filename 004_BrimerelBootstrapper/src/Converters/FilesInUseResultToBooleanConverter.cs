/*
 * Two-way WPF converter that ties a boolean control to one Result value, named by the converter
 * parameter. The control is checked when the bound value matches its parameter, and checking it
 * writes that Result back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.Utilities;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class FilesInUseResultToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value or a null parameter gives false; otherwise the value's text is
                // compared with the parameter's text through IsMatch.
                return (value != null) && (parameter != null) && value.ToString().IsMatch(parameter.ToString());
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting FilesInUseResult", exception);

                return false;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // An unchecked choice leaves the source as it is.
                if (value is bool && !(bool)value)
                {
                    return Binding.DoNothing;
                }

                // The parameter is parsed as a Result name, ignoring case, so "retry" gives
                // Result.Retry. A missing parameter gives Ignore, and a name that fails to parse
                // is logged and also gives Ignore.
                return (parameter == null) ? Result.Ignore : Enum.Parse(typeof(Result), parameter.ToString(), true);
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("Error converting back FilesInUseResult", exception);

                return Result.Ignore;
            }
        }
    }
}
