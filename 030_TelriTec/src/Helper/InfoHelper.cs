/*
 * Static helpers turn raw numeric and text values from WMI queries into display strings, and read
 * typed WMI properties. Unit and chemistry names come from the running WPF application's resources
 * through Application.Current.FindResource, so the converters need a live Application with those
 * keys, and they rebuild their lookup tables on every call. getWMIObject is the shared reader: it
 * logs lookup failures to the given IAbLog and returns default(T) instead of throwing.
 */
using AbLog.Interfaces;
using System;
using System.Management;
using System.Windows;

namespace TelriTec.Helper
{
    /// <summary>
    /// Provides static Methods for converting values
    /// </summary>
    public static class InfoHelper
    {
        /// <summary>
        /// Converts a Battery Chemistry from Number to String
        /// </summary>
        /// <param name="id">id value of wmi variable</param>
        /// <returns>string-value of chemistry</returns>
        public static String convertChemistryToString(ushort id)
        {

            // The position of each entry stands for its numeric chemistry code, so entries must
            // not be reordered or removed.
            String[] chemistries = {
                Application.Current.FindResource("TelriTec.Chemistry.Other").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.Unknown").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.LeadAcid").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.NickelCadmium").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.NickelMetalHydride").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.LithiumIon").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.ZincAir").ToString(),
                Application.Current.FindResource("TelriTec.Chemistry.LithiumPolymer").ToString()
            };
            // Ids 1 to 8 index the table from 1, and any other id returns an empty string.
            if (id >= 1 && id <= chemistries.Length)
            {
                return chemistries[id - 1];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Multiplies by 2.54 in double arithmetic, so 10 becomes 25.4; the uint input is widened,
        /// not rounded.
        /// </summary>
        public static double convertInchToCm(UInt32 inch)
        {
            return (inch * 2.54);
        }

        public static String convertWattToString(UInt32 input)
        {
            String[] measures = {
                Application.Current.FindResource("TelriTec.Units.MilliWatt").ToString() ,
                Application.Current.FindResource("TelriTec.Units.Watt").ToString(),
                Application.Current.FindResource("TelriTec.Units.KiloWatt").ToString(),
                Application.Current.FindResource("TelriTec.Units.MegaWatt").ToString()
            };
            //move decimal 
            UInt32 inputValue = input;
            // pos counts how many times the value was divided by 1000 and is also the index into
            // measures.
            int pos = 0;
            // Integer division drops the remainder at each step, so 1500 gives pos 1 and a value
            // of 1, and the result is "1" plus the Watt text, not 1.5.
            while ((inputValue / 1000) != 0)
            {
                pos++;
                inputValue = inputValue / 1000;
            }
            // An index past the end of the table gives an empty string.
            if (pos >= measures.Length)
            {
                return "";
            }
            else
            {
                return inputValue + " " + measures[pos];
            }
        }

        public static String convertBytes(ulong input, UInt32 unit)
        {
            String[] measures = {
                Application.Current.FindResource("TelriTec.Units.Bytes").ToString() ,
                Application.Current.FindResource("TelriTec.Units.KiloByte").ToString(),
                Application.Current.FindResource("TelriTec.Units.MegaByte").ToString(),
                Application.Current.FindResource("TelriTec.Units.GigaByte").ToString(),
                Application.Current.FindResource("TelriTec.Units.TeraByte").ToString(),
                Application.Current.FindResource("TelriTec.Units.PetaByte").ToString(),
                Application.Current.FindResource("TelriTec.Units.EtaByte").ToString()
            };
            // unit is the starting index into measures, so a value that is already in kilobytes is
            // passed with unit 1.
            UInt32 pos = unit;
            ulong inputValue = input;
            // inputValue drives the loop with integer division, while result keeps the fractional
            // part for display.
            float result = input;
            // Trace for 1536 with unit 0: 1536/1024 is 1, so pos becomes 1, inputValue becomes 1
            // and result becomes 1.5; then 1/1024 is 0 and the loop stops, giving "1.5" and the
            // KiloByte text.
            while ((inputValue / 1024) > 0)
            {
                pos++;
                inputValue = inputValue / 1024;
                result = result / 1024;
            }
            // Indexes from 7 upward have no unit and give "-".
            if (pos >= measures.Length)
            {
                return "-";
            }
            else
            {
                // Rounds to two decimals; the number is turned into text with the current
                // culture's formatting.
                return Math.Round(result, 2) + " " + measures[pos].ToString();
            }
        }

        public static String convertWMIDateTimeFormat(String wmiDate)
        {
            // Expects the digits yyyyMMddHHmmss in the first 14 characters; a shorter string makes
            // Substring throw and non-digits make Convert.ToInt32 throw, and neither is caught
            // here.
            DateTime datetime = new DateTime(
                Convert.ToInt32(wmiDate.Substring(0, 4)),
                Convert.ToInt32(wmiDate.Substring(4, 2)),
                            Convert.ToInt32(wmiDate.Substring(6, 2)),
                            Convert.ToInt32(wmiDate.Substring(8, 2)),
                            Convert.ToInt32(wmiDate.Substring(10, 2)),
                            Convert.ToInt32(wmiDate.Substring(12, 2)));
            int tzDifferenceMinutes = Convert.ToInt32(wmiDate.Substring(21));
            // Only the date part is returned, in the current culture's short date pattern ("d"),
            // so the time of day is dropped.
            return String.Format("{0:d}", datetime);
        }

        /// <summary>
        /// T must be the CLR type that WMI stores for the property, since the value is converted to
        /// its own runtime type and then cast to T.
        /// </summary>
        public static T getWMIObject<T>(ManagementObject obj, string wmi_string, IAbLog log)
        {
            T result;

            try
            {
                // A null property value makes GetType throw NullReferenceException, which is
                // handled below; a T that does not match the stored type throws
                // InvalidCastException, which is not caught and reaches the caller.
                result = (T)Convert.ChangeType(obj.GetPropertyValue(wmi_string), obj.GetPropertyValue(wmi_string).GetType());
            }
            catch (ManagementException ex)
            {
                // ManagementException is raised, for example, when the property name does not
                // exist on the object; its WMI error code is logged.
                log.Error(wmi_string + " - " + ex.ErrorCode + ": " + ex.Message);
                result = default(T);
            }
            catch (NullReferenceException ex)
            {
                log.Error(wmi_string + " - " + ex.Source + ": " + ex.Message);
                result = default(T);
            }
            return result;
        }
    }
}
