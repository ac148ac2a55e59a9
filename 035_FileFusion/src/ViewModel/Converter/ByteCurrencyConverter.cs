/*
 * Returns only the unit name for a byte count, for WPF bindings. The value is divided by 1024
 * until it drops below 1, and the number of completed divisions picks a localized unit name from
 * application resources. ConvertBack is not supported.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class ByteCurrencyConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      var SizeSuffixes = new[]{
        (string)Application.Current.FindResource("FileFusion.Units.Bytes"),
        (string)Application.Current.FindResource("FileFusion.Units.KiloByte"),
        (string)Application.Current.FindResource("FileFusion.Units.MegaByte"),
        (string)Application.Current.FindResource("FileFusion.Units.GigaByte"),
        (string)Application.Current.FindResource("FileFusion.Units.TeraByte"),
        (string)Application.Current.FindResource("FileFusion.Units.PetaByte"),
        (string)Application.Current.FindResource("FileFusion.Units.EtaByte"),
        (string)Application.Current.FindResource("FileFusion.Units.ZettaByte"),
        (string)Application.Current.FindResource("FileFusion.Units.YottaByte")
      };
      uint uniti = 0;
      double byteCount = System.Convert.ToDouble(value);
      // The loop is the same as in ByteConverter, so both pick the same unit for the same input.
      // For example, 5,000,000 completes two divisions (4882.8, then 4.77) and yields the MegaByte
      // name.
      for (int i = 0; i < SizeSuffixes.Length; i++) {
        byteCount /= 1024;
        if (byteCount < 1) {
          byteCount *= 1024;
          break;
        }

        uniti++;
      }

      return SizeSuffixes[uniti].ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
