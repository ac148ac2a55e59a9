/*
 * Maps an activation flag to the localized Enabled or Disabled text and back. Convert unboxes
 * value as bool, so the binding source must be a non-null bool.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace PCFresh.ViewModel.Converter.AutorunConverter
{
    public class isActiveBooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value == true)
            {
                return (string)Application.Current.FindResource("PCFresh.Converter.Enabled");
            }
            else
            {
                return (string)Application.Current.FindResource("PCFresh.Converter.Disabled");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true only for an exact, case-sensitive match with the Enabled text. Any
            // other string, including the Disabled text, gives false.
            if (((string)value).Equals((string)Application.Current.FindResource("PCFresh.Converter.Enabled")))
            {
                return true;
            }
            return false;
        }
    }
}
