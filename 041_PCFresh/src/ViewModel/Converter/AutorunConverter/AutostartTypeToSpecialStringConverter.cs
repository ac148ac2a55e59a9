/*
 * Builds a labelled path string for an autostart entry, prefixed by a localized caption resource.
 * The path is the registry key plus value name, the shortcut path, or the task scheduler folder
 * plus task name. The path passes through truncateString, which cuts out its middle to bring it
 * toward 60 characters. A tooltip gets a long path in full.
 */
using VelneRa.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter.AutorunConverter
{
    public class AutostartTypeToSpecialStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must pass a boxed bool as ConverterParameter. True marks tooltip use.
            var isToolTip = (bool)parameter;
            if (value.GetType() == typeof(RegistryEntry))
            {
                var regkey = ((RegistryEntry)value).RegistryKey.Name;
                var name = ((RegistryEntry)value).Name;
                var text = truncateString(regkey + @"\" + name, isToolTip);
                return ((string)Application.Current.FindResource("PCFresh.Converter.Registrypath")) + ": " + text;
            }
            else if (value.GetType() == typeof(AutostartFolderEntry))
            {
                var text = truncateString(((AutostartFolderEntry)value).PathToShortcut, isToolTip);
                return (string)Application.Current.FindResource("PCFresh.Converter.Shortcutpath") + ": " + text;
            }
            else if (value.GetType() == typeof(TaskSchedulerEntry))
            {
                var taskFolder = ((TaskSchedulerEntry)value).TaskSchedulerFolderPath;
                var name = ((TaskSchedulerEntry)value).Name;
                var text = truncateString(taskFolder + @"\" + name, isToolTip);
                return (string)Application.Current.FindResource("PCFresh.Converter.Taskschedulerpath") + ": " + text;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns path unchanged when it is shorter than 60 characters, or when it is longer and a
        /// tooltip is wanted. Otherwise it cuts middle characters, or, for three or more
        /// backslash-separated elements, drops whole inner elements. The first and last elements
        /// always stay.
        /// </summary>
        private string truncateString(string path, bool isToolTip)
        {
            StringBuilder sb = new StringBuilder();
            bool isShortened = false;
            string valueText = path;
            int targetLength = 60;
            // diffLength counts the characters above the 60-character target. A path of exactly 60
            // characters has diffLength 0 and still goes through the shortening below.
            int diffLength = valueText.Length - targetLength;
            if (isToolTip && path.Length > targetLength)
            {
                return path;
            }
            if (diffLength >= 0)
            {

                string[] pathElements = valueText.Split(new char[] { '\\' });
                if (pathElements.Length < 3)
                {
                    int halfLength = valueText.Length / 2;
                    // Removes diffLength characters around the middle and puts '...' in the centre
                    // of what is left. Example: a 70-character string has halfLength 35 and
                    // diffLength 10, so characters 30 to 39 go.
                    string sub = valueText.Remove((halfLength) - (diffLength / 2), diffLength);
                    sb.Append(sub.Substring(0, sub.Length / 2)).Append("...").Append(sub.Substring(sub.Length / 2));
                    isShortened = true;
                }
                else
                {
                    // The outer slots keep length 0 and index 0. The rebuild loop never checks
                    // index 0, so the outer elements are never dropped.
                    int[] varLengths = new int[pathElements.Length];
                    int[] varIndices = new int[pathElements.Length];
                    for (int i = 1; i < pathElements.Length - 1; i++)
                    {
                        varLengths[i] = (pathElements[i]).Length;
                        varIndices[i] = i;
                    }
                    Array.Sort(varLengths, varIndices);
                    List<int> shortenedList = new List<int>();
                    // Marks inner elements longest first until their lengths cover the excess; the
                    // separators are not counted. Example:
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run\Updater has
                    // 72 characters and diffLength 12. Dropping CurrentVersion (14) is enough,
                    // which gives HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\...\Run\Updater.
                    for (int i = varLengths.Length - 1; i >= 0; i--)
                    {
                        diffLength = diffLength - varLengths[i];
                        shortenedList.Add(varIndices[i]);
                        if (diffLength <= 0)
                        {
                            break;
                        }
                    }
                    sb.Append(pathElements[0]).Append(@"\");
                    for (int i = 1; i < pathElements.Length - 1; i++)
                    {

                        if (!shortenedList.Contains(i))
                        {
                            sb.Append(pathElements[i]).Append(@"\");
                        }
                        else
                        {
                            // Only the first dropped element writes '...\', so several dropped
                            // elements, adjacent or not, become one marker.
                            if (!isShortened)
                            {
                                isShortened = true;
                                sb.Append(@"...\");
                            }
                        }
                    }
                    sb.Append(pathElements[pathElements.Length - 1]);
                }


            }
            if (!isShortened)
            {
                return path;
            }
            else
            {
                return sb.ToString();
            }
        }
    }
}
