/*
 * Describes a PowerNowConfiguration as localized status text. The ConverterParameter chooses the
 * kind of status: 'manual' or 'auto'. Both kinds are derived from IsAuto and IsActive, and any
 * other parameter gives an empty string. ConvertBack is not supported.
 */
using PowerNow.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace PCFresh.ViewModel.Converter.PowerNowConverter
{
    public class BoolToPowerNowStatusConverter : IValueConverter
    {
        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // converts the activation and startup status of power now to a readable string
            PowerNowConfiguration config = value as PowerNowConfiguration;

            // parameter must be a non-null string and value a PowerNowConfiguration, since both
            // are used without checks. The match is case-sensitive.
            if (((string)parameter).Equals("manual"))
            {
                // The manual status is on only when the configuration is active and IsAuto is
                // false. An active configuration with IsAuto set shows off here.
                if (!config.IsAuto && config.IsActive)
                    return Application.Current.FindResource("PCFresh.PowerNow.ActivationStatusOn");
                else
                    return Application.Current.FindResource("PCFresh.PowerNow.ActivationStatusOff");
            }
            // There are three outcomes: auto and active, auto but inactive, or not auto whatever
            // the activity.
            if (((string)parameter).Equals("auto"))
            {
                // startup is registered and power now is active
                if (config.IsAuto && config.IsActive)
                    return Application.Current.FindResource("PCFresh.PowerNow.AutoActivationStatusOn.Started");
                // startup is registered, but power now hasn't been started since last boot
                else if (config.IsAuto && !config.IsActive)
                    return Application.Current.FindResource("PCFresh.PowerNow.AutoActivationStatusOn.Stopped");
                else
                    return Application.Current.FindResource("PCFresh.PowerNow.ActivationStatusOff.stopped");
            }
            return "";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
