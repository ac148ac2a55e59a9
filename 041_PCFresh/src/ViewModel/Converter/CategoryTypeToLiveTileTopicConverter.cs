/*
 * Gives the heading text for a category's live tile by mapping each CategoryType to a navigation
 * resource key and fetching it with FindResource. It covers the same categories as the description
 * converter and is likewise one-way, but it reads navigation labels instead of description texts.
 */
using AbLanguage;
using PCFresh.Model.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    public class CategoryTypeToLiveTileTopicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing a null value here throws NullReferenceException.
            var v = (CategoryType)value;
            switch (v)
            {


                case CategoryType.Service:
                    // A missing key makes FindResource throw, so each navigation key must exist in
                    // the application resources.
                    return Application.Current.FindResource("PCFresh.Navigation.Services");

                case CategoryType.Autorun:
                    return Application.Current.FindResource("PCFresh.Navigation.Autostart");

                case CategoryType.Performance:
                    return Application.Current.FindResource("PCFresh.Navigation.Performance");

                case CategoryType.PowerNow:
                    return Application.Current.FindResource("PCFresh.Navigation.PowerNow");

                case CategoryType.Adjustment:
                    return Application.Current.FindResource("PCFresh.Navigation.Adjustments");

                case CategoryType.Minitools:
                    return Application.Current.FindResource("PCFresh.Navigation.MiniTools");


                // Categories without a case give null, and the heading stays empty.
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
