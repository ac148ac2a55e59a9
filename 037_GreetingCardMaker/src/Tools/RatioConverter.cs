/*
 * Binding converter that multiplies the bound value by the numeric ConverterParameter and returns
 * the product as a string. As a markup extension it hands XAML one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;


namespace GreetingCardMaker.Tools
{
        [ValueConversion( typeof( string ), typeof( string) )]
        public class RatioConverter : MarkupExtension, IValueConverter
        {
            private static RatioConverter _instance;
            public RatioConverter()
            {
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The parameter is parsed with the invariant culture and the value with the
                // current culture. A value of 200 with parameter "0.5" yields "100".
                return (System.Convert.ToDouble( value ) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture)).ToString("G0", CultureInfo.InvariantCulture);
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return _instance ?? (_instance = new RatioConverter());
            }
    } 
}
