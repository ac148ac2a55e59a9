/*
 * Turns a recommendation object into localized advice text for the service and autostart views. A
 * service recommendation reads either as ignored or as a change to its suggested start type, whose
 * caption comes from StartModeToStringConverter. An autostart recommendation with a Delete
 * suggestion gets a text chosen by its reason. A null input, other types, and autostart
 * suggestions other than Delete fall back to the no-recommendation text.
 */
using AbServiceManager.Model.Enums;
using RecommendationProvider.Model;
using RecommendationProvider.Model.Autostarts;
using RecommendationProvider.Model.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace PCFresh.ViewModel.Converter.ServiceViewConverter
{
    class RecommendationToStringConverter : IValueConverter
    {
        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value.GetType() == typeof(ServiceRecommendation))
                {
                    if (((ServiceRecommendation)value).Ignore)
                    {
                        return Application.Current.FindResource("PCFresh.ServiceView.RecommendationIgnore") as string;
                    }
                    else
                    {
                        StartModeToStringConverter converter = new StartModeToStringConverter();
                        // An unlisted start type makes the inner converter return null, and
                        // string.Format then inserts an empty string.
                        var suggestion = (string)converter.Convert(((ServiceRecommendation)value).StartTypeSuggestion, typeof(string), null, culture);
                        return string.Format(Application.Current.FindResource("PCFresh.ServiceView.RecommendationChange") as string, suggestion);
                    }
                }
                else if (value.GetType() == typeof(AutostartRecommendation) || value.GetType() == typeof(AutostartRegistryRecommendation))
                {
                    // The cast requires AutostartRegistryRecommendation to derive from
                    // AutostartRecommendation.
                    if (((AutostartRecommendation)value).ActionScope.ActionSuggestion == RecommendationSuggestion.Delete)
                    {
                        // AUTOSTART_DUPLICATE, AUTOSTART_UNDELETED_TEMPORARY and
                        // AUTOSTART_DEADREFERENCE each get their own text. Every other reason gets
                        // the deactivate text.
                        if (((AutostartRecommendation)value).ActionScope.Reason.Equals(AutostartReasons.AUTOSTART_DUPLICATE))
                        {
                            return Application.Current.FindResource("PCFresh.AutostartView.MultipleEntryRecommendation");
                        }
                        else if (((AutostartRecommendation)value).ActionScope.Reason.Equals(AutostartReasons.AUTOSTART_UNDELETED_TEMPORARY))
                        {
                            return Application.Current.FindResource("PCFresh.AutostartView.RunOnceRecommendation");
                        }
                        else if (((AutostartRecommendation)value).ActionScope.Reason.Equals(AutostartReasons.AUTOSTART_DEADREFERENCE))
                        {
                            return Application.Current.FindResource("PCFresh.AutostartView.DeadReferenceRecommendation");
                        }
                        else
                        {
                            return Application.Current.FindResource("PCFresh.AutostartView.DeactivateRecommendation");
                        }
                    }
                }
            }
            // A resource that is not a string becomes null through the as cast.
            return Application.Current.FindResource("PCFresh.ServiceView.NoRecommendation") as string;
        }

        /// <summary>
        /// Returns null for any input instead of throwing, unlike StartModeToStringConverter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
