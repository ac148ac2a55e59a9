/*
 * Formats a DateTime after converting it to local time, as day.month.year with 24-hour hours,
 * minutes and seconds. Any other value gives an empty string, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Backup.ViewModel.converter
{
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return "";
            var date = (DateTime)value;
            return date.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
