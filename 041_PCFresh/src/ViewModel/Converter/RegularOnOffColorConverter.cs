/*
 * Colors an on/off state: true gives a green brush and false or null gives a red one, both built
 * from Color entries in the application resources.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

namespace PCFresh.ViewModel.Converter
{
    public class RegularOnOffColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Casting to bool? lets null reach the else branch without throwing, while a value of
            // another type still throws InvalidCastException.
            if ((bool?)value != null)
            {
                if ((bool)value == true)
                {
                    // The Resources indexer gives null for a missing key, and unboxing that null
                    // into Color throws NullReferenceException.
                    return new SolidColorBrush((Color) Application.Current.Resources["PCFresh_Green_100"]);
                }
                else
                {
                    return new SolidColorBrush((Color) Application.Current.Resources["PCFresh_Red_100"]);
                }
            }
            else
            {
                return new SolidColorBrush((Color) Application.Current.Resources["PCFresh_Red_100"]);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
