/*
 * Prepares a bound scan source for display. A single character is treated as a drive letter and
 * becomes that drive's root, so c turns into C:\. Longer strings pass through unchanged.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class ScanSourceConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (((string)value).Length == 1) {
        return value.ToString().ToUpper() + @":\";
      }

      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
