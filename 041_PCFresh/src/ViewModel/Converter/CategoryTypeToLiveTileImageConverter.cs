/*
 * Maps a CategoryType to its live-tile icon by loading the Images.xaml resource dictionary and
 * picking one ImageSource key per category. The dictionary is built anew on every Convert call, so
 * each binding update loads the XAML again. Unmatched categories give null.
 */
using PCFresh.Model.Enums;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PCFresh.ViewModel.Converter
{
    public class CategoryTypeToLiveTileImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var cat = (CategoryType)value;
            // Setting Source loads the dictionary here, once per Convert call, with nothing kept
            // between calls.
            var dict = new ResourceDictionary { Source = new Uri("../../../Resources/Images/Images.xaml", UriKind.RelativeOrAbsolute) };
            switch (cat)
            {

                case CategoryType.Service:
                    // The indexer gives null for a missing key, and the as cast gives null rather
                    // than throwing when the entry is not an ImageSource, so a bad key shows no
                    // image instead of failing.
                    return dict["CategoryIconService"] as ImageSource;

                case CategoryType.Autorun:
                    return dict["CategoryIconAutorun"] as ImageSource;

                case CategoryType.PowerNow:
                    return dict["CategoryIconPowerNow"] as ImageSource;

                case CategoryType.Performance:
                    return dict["CategoryIconPerformance"] as ImageSource;

                case CategoryType.Adjustment:
                    return dict["CategoryIconAdjustments"] as ImageSource;

                case CategoryType.Minitools:
                    return dict["CategoryIconMinitools"] as ImageSource;

                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
