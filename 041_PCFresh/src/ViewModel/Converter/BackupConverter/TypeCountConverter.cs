/*
 * Turns a list of backup entries into one localized summary line for each backup target type that
 * has entries, for display. Conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using AbBackupManager.Model;

namespace PCFresh.ViewModel.Converter.BackupConverter
{
    public class TypeCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a List<BackupEntry>; it is cast directly.
            List<BackupEntry> backups = (List<BackupEntry>)value;

            // Each count is a separate pass over the list, and only Registry, WMI and Services are
            // counted.
            int registryEntries = backups.Where(e => e.Type == BackupTargetType.Registry).Count();
            int wmiEntries = backups.Where(e => e.Type == BackupTargetType.WMI).Count();
            int serviceEntries = backups.Where(e => e.Type == BackupTargetType.Services).Count();

            List<string> returnString = new List<string>();

            // Types with zero entries add no line, so an empty list gives an empty result.
            if (registryEntries > 0)
            {
                // A line is the count, a space, the first localized text, a quote and a space, the
                // type name, a quote and a space, then the second localized text. Two Registry
                // entries give 2, the first text, then " Registry" in quotes before the second
                // text.
                returnString.Add(registryEntries + " " + (string)Application.Current.FindResource("PCFresh.Converter.ItemsOfTheCategory") + "\" " + BackupTargetType.Registry + "\" " +  (string)Application.Current.FindResource("PCFresh.Converter.havebeenchanged"));
            }

            if (wmiEntries > 0)
            {
                returnString.Add(wmiEntries + " " + (string)Application.Current.FindResource("PCFresh.Converter.ItemsOfTheCategory") + "\" " + BackupTargetType.WMI + "\" " + (string)Application.Current.FindResource("PCFresh.Converter.havebeenchanged"));
            }

            if (serviceEntries > 0)
            {
                returnString.Add(serviceEntries + " " + (string)Application.Current.FindResource("PCFresh.Converter.ItemsOfTheCategory") + "\" " + BackupTargetType.Services + "\" " + (string)Application.Current.FindResource("PCFresh.Converter.havebeenchanged"));
            }

            return returnString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
