/*
 * Wraps a single named value inside an opened registry key and exposes it as a bindable view-model
 * property. The constructor opens the subkey for writing and falls back to read-only when access
 * is refused. CurrentValue reads through GetValue and writes through SetValue, and both accessors
 * touch the registry on every call. For the Logging and VisualFXSetting values, GetValue shows
 * stored numbers as localized labels, and SetValue turns those labels back into numbers. Writing
 * MinAnimate, DragFullWindows or TaskbarAnimations as a string also writes 3 to VisualFXSetting,
 * which reads back as the custom-settings label.
 */
using AbCommons.ViewModels;
using AbLog.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PerformanceManager.Models
{
    public class RegKeyItem : BaseViewModel
    {
        /// <summary>
        /// The hive, view and value kind are stored from the constructor. SetValue writes without
        /// regValueKind, so RegistryKey.SetValue infers the kind from the .NET type; for example,
        /// an int is stored as DWord.
        /// </summary>
        RegistryHive regHive;
        RegistryValueKind regValueKind;
        RegistryView regView;

        RegistryKey _regKey;

        public RegistryKey RegKey
        {
            get { return _regKey; }
            set
            {
                _regKey = value;
                InvokePropertyChanged("RegKey");
            }
        }

        string _keyName;

        public string KeyName
        {
            get { return _keyName; }
            set
            {
                _keyName = value;
                this.InvokePropertyChanged("KeyName");
            }
        }

        /// <summary>
        /// When set, GetValue writes this value into the registry the first time it finds the value
        /// missing.
        /// </summary>
        object _defaultValue;

        public object DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
                this.InvokePropertyChanged("DefaultValue");
            }
        }

        List<object> _values;

        public List<object> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                InvokePropertyChanged("Values");
            }
        }

        /// <summary>
        /// Each read queries the registry, so bound views see live values. The setter raises
        /// CurrentValue even when SetValue returned early or logged a failure.
        /// </summary>
        public object CurrentValue
        {
            get { return GetValue(); }
            set
            {
                SetValue(value);
                InvokePropertyChanged("CurrentValue");
            }
        }

        IAbLog log;

        public RegKeyItem(RegistryHive hive, RegistryView view, RegistryValueKind valueKind, String path, string key, List<object> values, IAbLog log)
        {
            this.log = log;
            this.regHive = hive;
            this.regView = view;
            this.regValueKind = valueKind;
            this.KeyName = key;
            try
            {
                // OpenSubKey returns null for a path that does not exist. RegKey then stays null,
                // GetValue returns null and SetValue writes nothing.
                this.RegKey = RegistryKey.OpenBaseKey(regHive, regView).OpenSubKey(path, true);
            }
            catch (System.Security.SecurityException e)
            {
                // The key is reopened read-only, so reads still work. Later writes throw inside
                // SetValue and are only logged there.
                this.RegKey = RegistryKey.OpenBaseKey(regHive, regView).OpenSubKey(path);
                log.Info(e.Message);
            }
            this.Values = values;
        }

        public void SetValue(object value)
        {
            log.Info(KeyName);

            // A null value is logged and ignored, and a missing key is ignored without logging.
            if (value == null)
            {
                log.Error("value for " + KeyName + " is null");
                return;
            }
            try
            {
                if (RegKey == null)
                    return;
                // For Logging, the localized labels map to 0, 1 or 2. A string that matches none
                // of them writes nothing.
                if (value.GetType() == typeof(String) && KeyName.Equals("Logging"))
                {
                    if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.Nothing"))
                    {
                        RegKey.SetValue(KeyName, 0);
                    }
                    else if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.Errors"))
                    {
                        RegKey.SetValue(KeyName, 1);
                    }
                    else if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.All"))
                    {
                        RegKey.SetValue(KeyName, 2);
                    }
                }
                else
                    if (value.GetType() == typeof(String) && KeyName.Equals("VisualFXSetting"))
                    {
                        // For VisualFXSetting, the four localized labels map to 0 through 3, in
                        // the same order GetValue uses to read them back.
                        if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustOptimalSetting"))
                        {
                            RegKey.SetValue(KeyName, 0);
                        }
                        else if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustBestDesign"))
                        {
                            RegKey.SetValue(KeyName, 1);
                        }
                        else if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustBestPerformance"))
                        {
                            RegKey.SetValue(KeyName, 2);
                        }
                        else if ((string)value == (string)Application.Current.FindResource("PerformanceManager.ValueConverter.CustomSettings"))
                        {
                            RegKey.SetValue(KeyName, 3);
                        }
                    }
                    else if (value.GetType() == typeof(String) && (KeyName.Equals("MinAnimate") || KeyName.Equals("DragFullWindows") || KeyName.Equals("TaskbarAnimations")))
                {

                    // Before storing an individual effect, a separate entry is built for
                    // VisualFXSetting under the current user's VisualEffects key.
                    List<object> v = new List<object> { 0, 1, 2, 3 };
                    RegistryPerformanceEntry entry = new RegistryPerformanceEntry(Enums.PerformanceCategory.Visualization, RegistryHive.CurrentUser, RegistryView.Default, RegistryValueKind.DWord, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\VisualEffects", "VisualFXSetting", v, log);
                    entry.Name = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Name.DesignProfile");
                    entry.Description = (string)Application.Current.FindResource("PerformanceManager.Visualisation.Description.DesignProfile");
                    // That entry's first item is set to 3, which GetValue reads back as the
                    // custom-settings label; after that the string itself is stored under this
                    // item's name.
                    entry.RegKeyItems[0].SetValue(3);
                    RegKey.SetValue(KeyName, value);
                }
                else
                    RegKey.SetValue(KeyName, value);

                // Raises RegKey, not CurrentValue; the CurrentValue setter raises its own
                // notification.
                InvokePropertyChanged("RegKey");
            }
            catch (Exception e)
            {
                // Exceptions from every write above end here. They are logged together with the
                // key's ToString text and are not rethrown.
                log.Error(e.Message + ": " + RegKey.ToString());
            }
        }

        public object GetValue()
        {
            // Returns null when either the key or the name is missing.
            if (RegKey != null)
                if (KeyName != null)
                {
                    object key = RegKey.GetValue(KeyName);
                    if (key != null)
                    {
                        // Example: a stored Logging value of 1 gives ToString "1", which returns
                        // the Errors label. A stored value outside 0 to 2 falls through and is
                        // returned raw.
                        if (KeyName.Equals("Logging"))
                        {
                            if (key.ToString().Equals("0"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.Nothing");
                            if (key.ToString().Equals("1"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.Errors");
                            if (key.ToString().Equals("2"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.All");
                        }
                        if (KeyName.Equals("VisualFXSetting"))
                        {
                            if (key.ToString().Equals("0"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustOptimalSetting");
                            if (key.ToString().Equals("1"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustBestDesign");
                            if (key.ToString().Equals("2"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.AdjustBestPerformance");
                            if (key.ToString().Equals("3"))
                                return (string)Application.Current.FindResource("PerformanceManager.ValueConverter.CustomSettings");
                        }
                        // Values with any other name, and unmapped numbers, are returned as the
                        // registry gives them.
                        return key;

                    }
                    else
                            if (DefaultValue != null)
                        this.SetValue(DefaultValue);
                }
            return null;
        }

        /// <summary>
        /// Two items are equal only when they hold the very same RegistryKey instance and the same
        /// KeyName. Each constructor opens its own key, so two items built for the same path and
        /// name compare unequal. An item with no open key equals nothing, not even itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            RegKeyItem item = obj as RegKeyItem;
            if ((object)item == null)
            {
                return false;
            }
            if (RegKey == null)
                return false;

            return (ReferenceEquals(item.RegKey, this.RegKey) && item.KeyName == this.KeyName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
