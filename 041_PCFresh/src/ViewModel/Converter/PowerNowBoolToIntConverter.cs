using System;
using System.Globalization;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    /// <summary>
    /// The PowerNow tile's count: 1 while PowerNow is active, 0 otherwise.
    /// </summary>
    public class PowerNowBoolToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool active && active ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int count && count > 0;
        }
    }
}
