using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using AbCommons.ViewModels;
using AbLog.Interfaces;
using AdjustmentsManager.Model.Interface;
using Microsoft.Win32;

namespace AdjustmentsManager.Models.ActionItems
{
    /// <summary>
    /// One registry value. Values holds the states it switches between, the deactivated state
    /// first and the activated one second (a ComboBox item lists all its states); an item without
    /// states holds free text or numbers. A null or empty value name is the key's default value.
    /// </summary>
    public class SimpleRegistryItem : BaseViewModel, IRegistryItem
    {
        private readonly RegistryHive hive;
        private readonly RegistryValueKind valueKind;
        private readonly IAbLog log;

        public SimpleRegistryItem(RegistryHive hive, RegistryValueKind valueKind, string path, string valueName, List<object> values, IAbLog log)
        {
            this.hive = hive;
            this.valueKind = valueKind;
            this.log = log;
            RegKey = path;
            KeyName = valueName;
            Values = values;
        }

        /// <summary>
        /// The key's path below its hive.
        /// </summary>
        public string RegKey { get; }

        /// <summary>
        /// The value's name.
        /// </summary>
        public string KeyName { get; }

        public List<object> Values { get; }

        /// <summary>
        /// Reads the registry on every get; a set writes the value (created with its key when
        /// missing) in the item's value kind.
        /// </summary>
        public object CurrentValue
        {
            get { return GetValue(); }
            set
            {
                SetValue(value);
                InvokePropertyChanged(nameof(CurrentValue));
            }
        }

        /// <summary>
        /// The stored value, or null when it or its key is missing.
        /// </summary>
        public object GetValue()
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(RegKey))
            {
                return key?.GetValue(KeyName);
            }
        }

        public void Delete()
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(RegKey, true))
            {
                key?.DeleteValue(KeyName ?? string.Empty, false);
            }
            InvokePropertyChanged(nameof(CurrentValue));
        }

        /// <summary>
        /// True when the value holds the activated state; for an item without states, when it holds
        /// anything.
        /// </summary>
        public bool isActivated()
        {
            object current = GetValue();
            if (Values == null || Values.Count < 2)
            {
                return current != null && current.ToString().Length > 0;
            }
            return SameValue(current, Values[1]);
        }

        private static bool SameValue(object stored, object state)
        {
            if (stored is byte[] storedBytes && state is byte[] stateBytes)
            {
                return storedBytes.SequenceEqual(stateBytes);
            }
            return stored != null && stored.ToString() == state.ToString();
        }

        private void SetValue(object value)
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).CreateSubKey(RegKey))
                {
                    key.SetValue(KeyName ?? string.Empty, ToValueKind(value), valueKind);
                }
                log.Info("Registry value " + RegKey + "\\" + KeyName + " set to " + value);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is SecurityException)
            {
                log.Error("Registry value " + RegKey + "\\" + KeyName + " can't be written: " + e.Message);
            }
        }

        private object ToValueKind(object value)
        {
            switch (valueKind)
            {
                case RegistryValueKind.DWord: return Convert.ToInt32(value);
                case RegistryValueKind.QWord: return Convert.ToInt64(value);
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString: return value.ToString();
                default: return value;
            }
        }
    }
}
