/*
 * Converts a bool for one-way bindings. True gives Visible, false gives Collapsed so the element
 * takes no layout space, and any non-bool value, null included, gives Hidden. ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace Backup.ViewModel.converter
{
    public class BooleanToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool)) return Visibility.Hidden;
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
