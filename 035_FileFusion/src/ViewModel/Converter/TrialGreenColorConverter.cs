/*
 * Whatever value is bound, Convert builds a fresh SolidColorBrush from the BlackColor resource,
 * giving the same result as TrialColorConverter. ConvertBack is not supported.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows.Data;
  using System.Windows.Media;

  public class TrialGreenColorConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      return new SolidColorBrush((Color)System.Windows.Application.Current.FindResource("BlackColor"));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
