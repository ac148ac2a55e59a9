/*
 * Turns an autostart entry into a localized location label for WPF bindings. Convert looks up a
 * format string resource and fills it with a second resource, which it picks by the entry's exact
 * runtime type: registry, folder or task scheduler entry. A null input, a missing or blank format
 * string, or an entry of any other type gives null. ConvertBack is not supported and throws.
 */
using VelneRa.Models;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.AutorunConverter
{
    public class AutostartObjectToLocationConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                // FindResource throws if the key is missing. The as cast gives null when the
                // resource is not a string, and the check below then turns that into a null
                // result.
                var language = Application.Current.FindResource("PCFresh.AutostartView.AutostartLocation") as string;
                var sublanguage = "";
                if (!string.IsNullOrWhiteSpace(language))
                {
                    // The types are compared exactly, so a subclass of these entry types matches
                    // no branch and leaves sublanguage empty.
                    if (value.GetType() == typeof(RegistryEntry))
                    {
                        sublanguage = Application.Current.TryFindResource("PCFresh.AutostartView.Registry") as string;
                    }
                    else if (value.GetType() == typeof(AutostartFolderEntry))
                    {
                        sublanguage = Application.Current.TryFindResource("PCFresh.Converter.Folder") as string;
                    }
                    else if (value.GetType() == typeof(TaskSchedulerEntry))
                    {
                        sublanguage = Application.Current.TryFindResource("PCFresh.Converter.Taskscheduler") as string;
                    }

                    // TryFindResource returns null for an unknown key, so an unknown key and an
                    // unmatched type both end here with null.
                    if (string.IsNullOrWhiteSpace(sublanguage))
                    {
                        return null;
                    }

                    // sublanguage replaces {0} in the format resource. A format string without
                    // placeholders comes back unchanged.
                    return string.Format(language, sublanguage);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
