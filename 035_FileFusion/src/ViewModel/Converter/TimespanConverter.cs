/*
 * Shows a TimeSpan with a resource unit word, choosing the format by its largest nonzero part.
 * ConvertBack parses a string with TimeSpan.Parse.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FileFusion.ViewModel.Converter {
    public class TimespanConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            TimeSpan timeSpan = (TimeSpan)value;
            // Example: 1 day 2:03:04 gives "1.02:03:04" plus the days word, while 0:05:07 gives
            // "05:07" plus the minutes word.
            if (timeSpan.Days > 0) {
                return timeSpan.ToString(@"d\.hh\:mm\:ss") + " " + (string)Application.Current.Resources["FileFusion.Deduplication.Time.Days"];
            }
            else if (timeSpan.Hours > 0) {
                return timeSpan.ToString(@"hh\:mm\:ss") + " " + (string)Application.Current.Resources["FileFusion.Deduplication.Time.Hours"];
            }
            else {
                return timeSpan.ToString(@"mm\:ss") + " " + (string)Application.Current.Resources["FileFusion.Deduplication.Time.Min"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return TimeSpan.Parse((string)value);
        }
    }
}
