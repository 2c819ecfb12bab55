/*
 * WPF converter that shows an element only when its bound value has non-empty text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Brimerel.Bootstrapper.Converters
{
    public sealed class StringToCollapsibleVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Any non-null value is tested through ToString, so a non-string object counts as
            // text. Null and empty give Collapsed, which also removes the element from layout.
            if ((value != null) && !string.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
