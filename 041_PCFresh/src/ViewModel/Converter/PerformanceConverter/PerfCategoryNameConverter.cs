/*
 * Turns a performance category name into its localized caption. Convert casts value to string,
 * parses it into the enum, and maps each listed category to a resource. A value that matches none
 * of the cases returns the literal 'Unknown'. ConvertBack is not supported.
 */
using PerformanceManager.Enums;
using System;
using System.Globalization;
using System.Windows;


namespace PCFresh.ViewModel.Converter.PerformanceConverter
{
    public class PerfCategoryNameConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string)value;
            // Enum.Parse is case-sensitive here and also accepts numeric strings. A name that is
            // not in the enum throws ArgumentException. A number outside the defined members
            // parses and lands in the default case.
            var perf = (PerformanceCategory)Enum.Parse(typeof(PerformanceCategory), val);
            switch (perf)
            {
                case PerformanceCategory.System:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.System");
                case PerformanceCategory.SystemStart:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.SystemStart");
                case PerformanceCategory.Memory:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.Memory");
                case PerformanceCategory.Network:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.Network");
                case PerformanceCategory.NTFS:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.NTFS");
                case PerformanceCategory.Visualization:
                    return Application.Current.FindResource("PCFresh.PerformanceView.PerformanceCategory.Visualisation");
                default:
                    return "Unknown";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
