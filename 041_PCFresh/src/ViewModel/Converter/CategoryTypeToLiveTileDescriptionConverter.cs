/*
 * Turns a CategoryType value into the description text for its live tile by looking up one fixed
 * resource key per category in the application's resources. Categories without a case give null.
 * Conversion runs one way only, since ConvertBack throws.
 */
using PCFresh.Model.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    public class CategoryTypeToLiveTileDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value makes this unboxing cast throw NullReferenceException before any lookup
            // happens.
            var v = (CategoryType)value;
            switch (v)
            {


                case CategoryType.Service:
                    // FindResource throws ResourceReferenceKeyNotFoundException when a key is
                    // missing, so every description key must be defined in the application
                    // resources or their merged dictionaries.
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.Services");

                case CategoryType.Autorun:
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.Autostart");

                case CategoryType.PowerNow:
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.PowerNow");

                case CategoryType.Performance:
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.Performance");

                case CategoryType.Adjustment:
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.Adjustments");

                case CategoryType.Minitools:
                    return Application.Current.FindResource("PCFresh.LiveTile.Description.MiniTools");


                // Any other category gives null, so the bound target gets no text.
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
