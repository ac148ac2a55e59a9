/*
 * Turns a License value into a Visibility for one-way WPF bindings. The element is visible when
 * the bound value matches the binding parameter, which may be a single License or a License array.
 * It is collapsed when there is no match or the value is null. In the designer the element is
 * always shown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using VelroRix.Model.Items;
using License = VelroRix.Model.Items.License;
// ReSharper disable CheckNamespace

namespace VelroRix.View.Converters
{
    [ValueConversion(typeof(License), typeof(Visibility))]
    public class LicenseToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The design-mode check runs only when a main window exists, and any exception from it
            // also yields Visible, so the designer never hides the element.
            if (Application.Current.MainWindow != null)
            {
                try
                {
                    if (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                        return Visibility.Visible;
                }
                catch (Exception)
                {
                    return Visibility.Visible;
                }
            }
            
            if (value == null)
                return Visibility.Collapsed;

            var licenseValue = (License)value;
            // An array parameter lets one element match several licenses, for example parameter
            // {A, B} with value B gives Visible and value C gives Collapsed.
            var parameterArray = parameter as License[];

            // When the parameter is not an array it is cast to a single License and compared
            // directly.
            if (parameterArray == null)
                return (License) parameter == licenseValue ? Visibility.Visible : Visibility.Collapsed;
            return parameterArray.Any(x => x == licenseValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
