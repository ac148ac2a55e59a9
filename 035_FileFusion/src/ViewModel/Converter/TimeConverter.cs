/*
 * Formats a TimeSpan or DateTime as a short time in the current culture, optionally followed by a
 * unit word or an o'clock word from the application resources, chosen by the parameter "clock" or
 * "time". Any other value type is returned as its ToString text. The value must not be null, and
 * for the two time types the parameter must be a non-null string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FileFusion.ViewModel.Converter {
    public class TimeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            string parameterString = parameter as string;
            DateTime convertedTime;
            if (value.GetType() == typeof(TimeSpan)) {
                // A span becomes a time of day on the first calendar day, so whole days drop out
                // of the text: a span of 1 day 2 hours shows the time 2:00.
                convertedTime = new DateTime(((TimeSpan)value).Ticks);
            }
            else if (value.GetType() == typeof(DateTime)) {
                convertedTime = (DateTime)value;
            }
            else {
                return value.ToString();
            }

            if (parameterString.Equals("clock")) {
                string tick = "";
                // The checks run from seconds to minutes to hours, so the largest nonzero part
                // picks the unit: 1:30:00 gets the hours word, and an all-zero time leaves an
                // empty unit after the trailing space.
                if (convertedTime.Second > 0) {
                    tick = (string)Application.Current.Resources["FileFusion.Units.Seconds"];
                }
                if (convertedTime.Minute > 0) {
                    tick = (string)Application.Current.Resources["FileFusion.Units.Minutes"];
                }
                if (convertedTime.Hour > 0) {
                    tick = (string)Application.Current.Resources["FileFusion.Units.Hours"];
                }
                return convertedTime.ToShortTimeString() + " " + tick;
            }
            else if (parameterString.Equals("time")) {
                return convertedTime.ToShortTimeString() + " " + (string)Application.Current.Resources["FileFusion.Units.oclock"];
            }
            else {
                return convertedTime.ToShortTimeString();
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
