using System;
using System.Globalization;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    /// <summary>
    /// Hands several bound values to a command as one object[] parameter (the adjustments' combo box
    /// selection: the chosen text and the registry item).
    /// </summary>
    public class MultiParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
