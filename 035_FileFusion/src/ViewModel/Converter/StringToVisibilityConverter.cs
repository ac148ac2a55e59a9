/*
 * Maps a bound string to a visibility. Null, empty or whitespace-only text gives Collapsed, which
 * takes no layout space, and any other text gives Visible. ConvertBack is not supported.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class StringToVisibilityConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (string.IsNullOrWhiteSpace((string)value)) {
        return Visibility.Collapsed;
      }

      return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
