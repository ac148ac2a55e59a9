/*
 * Turns a byte count into display text for WPF bindings. Convert divides by 1024 until the value
 * drops below 1, takes the unit name from localized application resources, rounds the number and
 * joins it with the unit. A boolean false parameter returns the number without its unit.
 * ConvertBack is not supported.
 */
namespace FileFusion.ViewModel.Converter {
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class ByteConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // Unit names are looked up on every call. Index 0 is bytes, and each step up is a factor of
      // 1024.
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
      // Example: 1536 gives 1.5 after one division (unit 1). The second division gives about
      // 0.0015, which is below 1, so it is undone and the result is 1.5 in KiloByte units.
      for (int i = 0; i < SizeSuffixes.Length; i++) {
        byteCount /= 1024;
        if (byteCount < 1) {
          byteCount *= 1024;
          break;
        }

        uniti++;
      }
      // Zero stays in bytes. With a false parameter the double itself is returned rather than a
      // string.
      if (byteCount == 0) {
        if (parameter != null && parameter.GetType() == typeof(bool) && (bool)parameter == false) {
          return byteCount;
        }
        return byteCount + " " + SizeSuffixes[uniti].ToString();
      }
      // GigaByte and larger units keep two decimals and smaller units keep none, so the 1.5
      // KiloByte example shows as 2.
      if (uniti > 2) {       
        byteCount = Math.Round(byteCount, 2);
      }
      else {
        byteCount = Math.Round(byteCount, 0);
      }
      if (parameter != null && parameter.GetType() == typeof(bool) && (bool)parameter == false) {
        return byteCount.ToString();
      }
      return byteCount + " " + SizeSuffixes[uniti].ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
