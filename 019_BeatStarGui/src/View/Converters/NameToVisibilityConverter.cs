using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BeatStar.Gui.View.Converters
{
    /// <summary>
    /// Visible when the bound name (a view model's selected view) is the converter parameter, else collapsed.
    /// </summary>
    public class NameToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value as string, parameter as string) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
