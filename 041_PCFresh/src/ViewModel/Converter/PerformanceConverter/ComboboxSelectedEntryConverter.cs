/*
 * Picks the selected value of a performance setting's combo box from the first registry key item
 * of an entry. It uses the current value, or the default value when the current value is null.
 * Before returning, it appends that value to the item's Values list if no equal entry is there, so
 * the selection has a matching item. This changes the same list that ComboboxEntryConverter hands
 * out as items for ordinary entries.
 */
using PerformanceManager.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.PerformanceConverter
{
    public class ComboboxSelectedEntryConverter : IValueConverter
    {
        // sets selected value in the combobox of an object in the performance view
        #region IValueConverter Member
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // A null input, another type, or a missing or null first key item gives null.
            if (value != null)
            {
                if (value.GetType() == typeof(RegistryPerformanceEntry))
                {

                    // logic for RegKeys
                    // this are entries in the view, that are composed by one RegKey
                    if ((value as RegistryPerformanceEntry).RegKeyItems != null && (value as RegistryPerformanceEntry).RegKeyItems.Count > 0)
                    {
                        RegKeyItem regKeyItem = (value as RegistryPerformanceEntry).RegKeyItems[0];
                        if (regKeyItem != null)
                        {
                            // A value that is neither int nor string also falls through to null.
                            object currentValue = regKeyItem.CurrentValue != null ? regKeyItem.CurrentValue : regKeyItem.DefaultValue;
                            if (currentValue is int)
                            {
                                // adds default value to list of potential values, if default value is not already in the list
                                int cnt = (((value as RegistryPerformanceEntry).RegKeyItems[0].Values) as List<object>).Where(o => (int)o == (int)currentValue).Count();
                                // In this branch Values must hold only ints, because each entry is
                                // unboxed with (int)o.
                                if (cnt == 0)
                                {
                                    (((value as RegistryPerformanceEntry).RegKeyItems[0].Values) as List<object>).Add(currentValue);
                                }
                                // Example: Values {0, 1} with current value 2 becomes {0, 1, 2},
                                // and 2 is returned as the selection.
                                return currentValue;
                            }
                            else if (currentValue is string)
                            {
                                // adds default value to list of potential values, if default value is not already in the list
                                int count = 0;
                                // Lists of mixed types are handled. An int entry is compared with
                                // the string parsed as an int, and a string entry by ordinal
                                // equality, so '1' matches both 1 and '1'. The string must parse
                                // as an int whenever an int entry is present.
                                foreach (object item in (((value as RegistryPerformanceEntry).RegKeyItems[0].Values) as List<object>))
                                {
                                    if (item is int)
                                    {
                                        if ((int)item == int.Parse(currentValue as string))
                                            count++;
                                    }
                                    else if (item is string)
                                    {
                                        if ((string)item == (string)currentValue)
                                            count++;
                                    }
                                }
                                // When nothing matched, the string itself is appended, even if
                                // every other entry is an int.
                                if (count == 0)
                                {
                                    (((value as RegistryPerformanceEntry).RegKeyItems[0].Values) as List<object>).Add(currentValue);
                                }

                                return currentValue;
                            }
                        }
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// Every input gives null, whatever its type.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.GetType() == typeof(string))
            {
                return null;

            }
            return null;
        }
        #endregion
    }
}
