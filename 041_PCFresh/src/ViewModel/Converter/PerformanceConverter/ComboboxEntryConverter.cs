/*
 * Supplies the item list for a performance setting's combo box, based on the first registry key
 * item of a registry performance entry. Two settings get fixed lists of localized captions: the
 * CIMOM logging value and the visual effects setting. Any other entry returns the item's own
 * Values when it is a List<object>, and null when it is not. Inputs of another type give null.
 */
using PerformanceManager.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.PerformanceConverter
{
    public class ComboboxEntryConverter : IValueConverter
    {
        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.GetType() == typeof(RegistryPerformanceEntry))
            {
                // Both the key name and the full registry key path must match for a fixed list.
                // Both comparisons are ordinal and case-sensitive.
                if ((value as RegistryPerformanceEntry).RegKeyItems != null && (value as RegistryPerformanceEntry).RegKeyItems.Count > 0)
                {
                    // special logic for CIMOM logging and visualFX settings
                    if ((value as RegistryPerformanceEntry).RegKeyItems[0].KeyName.Equals("Logging") && (value as RegistryPerformanceEntry).RegKeyItems[0].RegKey.Name.Equals("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Wbem\\CIMOM"))
                    {
                        // A new list is built on each call, so these captions never mix with the
                        // key item's Values.
                        return new List<object> { (string)Application.Current.FindResource("PCFresh.Converter.Nothing"), (string)Application.Current.FindResource("PCFresh.Converter.Errors"), (string)Application.Current.FindResource("PCFresh.Converter.All") };

                    }
                    else if ((value as RegistryPerformanceEntry).RegKeyItems[0].KeyName.Equals("VisualFXSetting") && (value as RegistryPerformanceEntry).RegKeyItems[0].RegKey.Name.Equals(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects"))
                    {
                        return new List<object> { (string)Application.Current.FindResource("PCFresh.Converter.AdjustOptimalSettings"), (string)Application.Current.FindResource("PCFresh.Converter.AdjustBestDesign"), (string)Application.Current.FindResource("PCFresh.Converter.AdjustBestPerformance"), (string)Application.Current.FindResource("PCFresh.Converter.CustomSettings") };
                    }
                }
               
                // For ordinary entries this is the very list that ComboboxSelectedEntryConverter
                // may append the current value to.
                return ((value as RegistryPerformanceEntry).RegKeyItems[0].Values as List<object>);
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
