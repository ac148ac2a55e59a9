/*
 * Turns a full-strength color into a lighter brush. The incoming value's text is compared with the
 * red and green 100 resources, and a match returns a brush of the matching 40 resource. Any other
 * value gets the gray list-item background, and null gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using AbLanguage;
using PCFresh.Model.Enums;

namespace PCFresh.ViewModel.Converter
{
    public class FullColortoLowerColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var v = value.ToString();
                // The match compares text, so the input only needs a ToString equal to the
                // resource's; it need not be the same type.
                if(v.Equals(Application.Current.FindResource("PCFresh_Red_100").ToString()))
                {
                    // These casts require the 40 and background resources to be Color values; a
                    // brush resource would throw InvalidCastException.
                    return new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Red_40"));
                }
                else if(v.Equals(Application.Current.FindResource("PCFresh_Green_100").ToString()))
                {
                    return new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Green_40"));
                }
                else
                {
                    return new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Gray_ListitemBG"));
                }
             
            }
            return null;
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
