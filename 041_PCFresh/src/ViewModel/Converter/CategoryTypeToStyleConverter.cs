/*
 * Picks a live tile's button style from two bound values: the tile's CategoryType and an int
 * count. Adjustment and Minitools always get the setting style. Autorun, Performance and Service
 * switch between the optimization-required style and the all-ok style depending on whether the
 * count is positive. PowerNow switches between activated and deactivated styles depending on
 * whether the count is zero. Every call reloads ButtonStyles.xaml into a new dictionary.
 */
using PCFresh.Model.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    public class CategoryTypeToStyleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var dict = new ResourceDictionary { Source = new Uri("../../../Resources/Styles/ButtonStyles.xaml", UriKind.RelativeOrAbsolute) };

            // The binding must supply the category first and the count second; an unresolved
            // binding passes DependencyProperty.UnsetValue, which makes these casts throw.
            var cat = (CategoryType)values[0];
            int i = (int)values[1];

            // Stays null for a category with no case, so the target gets no style.
            Style result = null;

            switch (cat)
            {

                case CategoryType.Adjustment:
                    result = dict["SettingButtonStyle"] as Style;
                    break;
                case CategoryType.Autorun:
                    result = selectRecommendationStyle(dict, i);
                    break;
                case CategoryType.Minitools:
                    result = dict["SettingButtonStyle"] as Style;
                    break;
                case CategoryType.Performance:
                    result = selectRecommendationStyle(dict, i);
                    break;

                case CategoryType.PowerNow:
                    result = setActivationStyle(dict, i);
                    break;
                case CategoryType.Service:
                    result = selectRecommendationStyle(dict, i);
                    break;

            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Example: a count of 3 gives OptimizationRequiredButtonStyle, while a count of 0 or a
        /// negative count gives AllOkButtonStyle.
        /// </summary>
        private Style selectRecommendationStyle(ResourceDictionary dict, int count)
        {
            if (count > 0)
            {
                return dict["OptimizationRequiredButtonStyle"] as Style;
            }
            return dict["AllOkButtonStyle"] as Style;
        }

        /// <summary>
        /// Only exactly zero counts as deactivated, so a count of -1 gives PowerNowActivatedStyle;
        /// this differs from the positive-count rule above.
        /// </summary>
        private Style setActivationStyle(ResourceDictionary dict, int count)
        {
            if (count == 0)
            {
                return dict["PowerNowDeactivatedStyle"] as Style;
            }
            return dict["PowerNowActivatedStyle"] as Style;
        }
    }
}
