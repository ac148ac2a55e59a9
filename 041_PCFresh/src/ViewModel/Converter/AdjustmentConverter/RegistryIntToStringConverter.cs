/*
 * Supplies the list of localized option labels for a registry-backed setting, chosen by the item's
 * KeyName. Checks run in order and the first match returns. A SimpleRegistryItem whose key name
 * matches none of the four, but whose RegKey is set, gets the open-with pair. Anything else,
 * including null or another type, gets null. Conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AdjustmentsManager.Models.ActionItems;

namespace PCFresh.ViewModel.Converter.AdjustmentConverter
{
    public class RegistryIntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Types match exactly, so a subclass of SimpleRegistryItem returns null.
            if (value != null && value.GetType() == typeof(SimpleRegistryItem))
            {
                // Each check tests for a null or empty name first, so an item without a KeyName
                // skips to the RegKey fallback.
                if (!string.IsNullOrEmpty(((SimpleRegistryItem)value).KeyName) &&
                    ((SimpleRegistryItem)value).KeyName.Equals("SearchboxTaskbarMode"))
                {
                    // Three labels, from no visualisation through icon only to the search bar.
                    return new List<String>()
                    {
                        (string)Application.Current.FindResource("PCFresh.Converter.Cortana.NoVisualisation"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Cortana.OnlyIconVisualisation"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Cortana.SearchbarVisualisation")
                    };
                }

                if (!string.IsNullOrEmpty(((SimpleRegistryItem)value).KeyName) &&
                    ((SimpleRegistryItem)value).KeyName.Equals("Start_PowerButtonAction"))
                {
                    // Five labels in this fixed order: disabled, shutdown, restart, sleep,
                    // hibernation.
                    return new List<String>()
                    {
                        (string)Application.Current.FindResource("PCFresh.Converter.Disabled"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Shutdown"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Restart"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Sleep"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Hibernation")
                    };
                }

                if (!string.IsNullOrEmpty(((SimpleRegistryItem)value).KeyName) &&
                    ((SimpleRegistryItem)value).KeyName.Equals("NoStrCmpLogical"))
                {
                    // Two labels: numerical first, then alphabetical.
                    return new List<String>()
                    {
                        (string)Application.Current.FindResource("PCFresh.Converter.Numerical"),
                        (string)Application.Current.FindResource("PCFresh.Converter.Alphabetical"),
                    };
                }

                if (!string.IsNullOrEmpty(((SimpleRegistryItem)value).KeyName) &&
                    ((SimpleRegistryItem)value).KeyName.Equals("TaskbarGlomLevel"))
                {
                    // Three labels: always group, group when the taskbar is full, never group.
                    return new List<String>()
                    {
                        (string)Application.Current.FindResource("PCFresh.Converter.GroupAlways"),
                        (string)Application.Current.FindResource("PCFresh.Converter.GroupTaskbarFull"),
                        (string)Application.Current.FindResource("PCFresh.Converter.NeverGroup"),
                    };
                }

                // Fallback for any other key name. For example, KeyName "Foo" with a RegKey yields
                // the show-dialog and Notepad labels, while the same item with a null RegKey
                // yields null.
                if (((SimpleRegistryItem)value).RegKey != null)
                {
                    return new List<String>()
                    {
                        (string)Application.Current.FindResource("PCFresh.Converter.ShowOpenWithDialog"),
                        (string)Application.Current.FindResource("PCFresh.Converter.AlwaysOpenWithNotepad"),
                    };
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
