/*
 * Labels a service action button: a running service shows the stop-now text and a stopped one the
 * start-now text, both taken from resources. ConvertBack reverses this and returns true only for
 * the exact stop-now text.
 */
using AbLanguage;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.ServiceViewConverter
{
    class IsRunningBoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value makes this unboxing throw.
            if ((bool)value)
                return (string)Application.Current.FindResource("PCFresh.ServiceView.StopNow");
            else
                return (string)Application.Current.FindResource("PCFresh.ServiceView.StartNow");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other string, including the start-now text, maps to false, and a null value
            // throws NullReferenceException from Equals.
            if(((string)value).Equals((string)Application.Current.FindResource("PCFresh.ServiceView.StopNow")))
                return true;
            else
                return false;
        }
    }
}
