/*
 * Formats a bound TimeSpan as hh:mm:ss when its hours component is above zero and as mm:ss
 * otherwise, so 1:02:03 shows as 01:02:03 and 0:04:05 as 04:05.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows.Data;

  public class MediaTimespanConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (((TimeSpan)value).Hours > 0) {
        return ((TimeSpan)value).ToString(@"hh\:mm\:ss");
      }
      return ((TimeSpan)value).ToString(@"mm\:ss");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
