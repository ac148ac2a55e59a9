/*
 * Maps a service start type to its localized caption for the service view.
 * RecommendationToStringConverter also creates an instance to phrase start type suggestions. Four
 * start types have captions. Any other value, or a value that is not a ServiceStartType, returns
 * null. ConvertBack is not supported.
 */
using AbServiceManager.Model.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.ServiceViewConverter
{
    internal class StartModeToStringConverter : IValueConverter
    {
        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check is exact, so a boxed integer with the same numeric value does not
            // match and returns null.
            if (value.GetType() == typeof(ServiceStartType))
            {
                switch (((ServiceStartType)value))
                {
                    case ServiceStartType.SERVICE_AUTO_START:
                        return Application.Current.FindResource("PCFresh.ServiceView.Auto");
                    case ServiceStartType.SERVICE_DELAYED_AUTO_START:
                        return Application.Current.FindResource("PCFresh.ServiceView.AutoDelayed");
                    case ServiceStartType.SERVICE_DISABLED:
                        return Application.Current.FindResource("PCFresh.ServiceView.Disabled");
                    case ServiceStartType.SERVICE_DEMAND_START:
                        return Application.Current.FindResource("PCFresh.ServiceView.Manual");
                    default:
                        break;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
