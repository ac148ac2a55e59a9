/*
 * Shows a service's state as text: true maps to the started-state resource and false to the
 * stopped-state one. ConvertBack gives true only for the exact started text.
 */
using AbLanguage;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.ServiceViewConverter
{
    class IsRunningToStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
                return (string)Application.Current.FindResource("PCFresh.ServiceView.StartedState");
            else
                return (string)Application.Current.FindResource("PCFresh.ServiceView.StoppedState");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // String.Equals compares ordinally and is case-sensitive, so text that differs only in
            // case, or any other string, gives false.
            if (((string)value).Equals((string)Application.Current.FindResource("PCFresh.ServiceView.StartedState")))
                return true;
            else
                return false;
        }
    }
}
