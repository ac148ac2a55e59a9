/*
 * Turns an Explorer navigation category into a localized group header for WPF grouping. Three
 * categories have their own resource text. Any other category value, a null, or a value of another
 * type falls back to the shared Others resource. ConvertBack is not supported.
 */
using ExplorerNavigationEditor.Model.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.ExplorerEditorConverter
{
    public class GroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Indexing Resources reads only the application dictionary. A missing key gives null,
            // which the string cast passes through without throwing.
            if(value != null && value.GetType() == typeof(ExplorerCategory))
            {
                switch ((ExplorerCategory)value)
                {
                    case ExplorerCategory.CloudProvider:
                        return (string)App.Current.Resources["PCFresh.MinitoolsView.ExplorerEditor.Category.CloudServices"];
                    case ExplorerCategory.Favourites:
                        return (string)App.Current.Resources["PCFresh.MinitoolsView.ExplorerEditor.Category.Favorites"];
                    case ExplorerCategory.GroupFolder:
                        return (string)App.Current.Resources["PCFresh.MinitoolsView.ExplorerEditor.Category.GroupFolder"];
                    default:
                        return (string)App.Current.Resources["PCFresh.Global.Others"];
                }
            }
            else
            {
                return (string)App.Current.Resources["PCFresh.Global.Others"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
