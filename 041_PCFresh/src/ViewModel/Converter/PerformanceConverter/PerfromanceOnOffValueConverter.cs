/*
 * Reports whether a performance setting is on, for a toggle. For a registry entry, the first key
 * item's current value is read as text: 'Y' or '1' mean on, 'N' or '0' mean off. The result is
 * inverted when any key item of the entry appears in ValueProvider.InverseLogic. A Windows service
 * entry is on while its service runs. Other types, a null current value, or any other text read as
 * off.
 */
using PerformanceManager.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.PerformanceConverter
{
    // converts registry values and service states to boolean depending on the PerformanceManager.Models.ValueProvider.InverseLogic list
    // some on/off settings use inverted values, so the value has to be converted
    class PerfromanceOnOffValueConverter : IValueConverter
    {
        #region IValueConverter Member
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.GetType() == typeof(RegistryPerformanceEntry))
            {
                if ((value as RegistryPerformanceEntry).RegKeyItems != null && (value as RegistryPerformanceEntry).RegKeyItems.Count > 0)
                {
                    object curVal = (value as RegistryPerformanceEntry).RegKeyItems[0].CurrentValue;
                    if (curVal != null)
                    {
                        // ToString makes int and string values compare alike, so int 1 and string
                        // '1' both count as on. The comparison is case-sensitive, so 'y' counts as
                        // neither.
                        string valueString = curVal.ToString();
                        if (valueString.Equals("Y") || valueString.Equals("1"))
                        {
                            // Example: current value '1' on a key whose name is in InverseLogic
                            // returns false, so the toggle shows off.
                            if (inverseValueLogic((value as RegistryPerformanceEntry)))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else if (valueString.Equals("N") ||
                      valueString.Equals("0"))
                        {

                            if (inverseValueLogic((value as RegistryPerformanceEntry)))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }


                    }
                }
            }
            else if (value.GetType() == typeof(WindowsServiceEntry))
            {
                // evaluates if a service is running
                if ((value as WindowsServiceEntry).WindowsService.IsRunning)
                    return true;
                else
                    return false;


            }

            // Unrecognised text such as '2' also ends here as false, with no inversion applied.
            return false;
        }

        /// <summary>
        /// Checks every key item, not only the first one whose value is read. A single listed key
        /// name anywhere in the entry inverts the result.
        /// </summary>
        private bool inverseValueLogic(RegistryPerformanceEntry entry)
        {
            foreach (RegKeyItem item in entry.RegKeyItems)
            {
                // checks if performance categories are included in the inverse list
                if (ValueProvider.InverseLogic.Contains(item.KeyName))
                {
                    return true;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
