/*
 * Represents one toggleable performance setting backed by one or more registry values, each held
 * as a RegKeyItem. The constructor adds the primary item, and addAlternativeRegKey appends more.
 * IsEnabled is computed from the primary item's current value. Change writes the new value to
 * every item and then refreshes IsEnabled. ValueProvider lists value names whose meaning is
 * inverted, so for those a stored 1 or Y reports disabled, and a stored 0 or N reports enabled.
 */
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Interfaces;
using Microsoft.Win32;
using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PerformanceManager.Models
{
    public class RegistryPerformanceEntry : BaseViewModel, IPerformanceEntry
    {
        string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.InvokePropertyChanged("Name");
            }
        }

        bool _isEnabled;

        /// <summary>
        /// The getter ignores _isEnabled and recomputes the state from the registry each time. The
        /// setter only stores the field and raises the change so that bindings read it again.
        /// </summary>
        public bool IsEnabled
        {
            get { return checkStatus(); }
            set
            {
                _isEnabled = value;
                InvokePropertyChanged("IsEnabled");
            }
        }



        string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                InvokePropertyChanged("Description");
            }
        }

        PerformanceCategory _category;

        public PerformanceCategory Category
        {
            get { return _category; }
            set
            {
                _category = value;
                InvokePropertyChanged("Category");
            }
        }

        PerformanceIdenticator _identicator;

        public PerformanceIdenticator Identicator
        {
            get { return _identicator; }
            set
            {
                _identicator = value;
                this.InvokePropertyChanged("Identicator");
            }
        }

        List<RegKeyItem> _regKeyItems;

        public List<RegKeyItem> RegKeyItems
        {
            get { return _regKeyItems; }
            set
            {
                if (_regKeyItems == null)
                    _regKeyItems = new List<RegKeyItem>();
                _regKeyItems = value;
                InvokePropertyChanged("RegKeyItems");
            }
        }

        IAbLog log;


        /// <summary>
        /// _category and the first item are set through the fields, so no change events fire. Name,
        /// Description and Identicator are left for the caller to set.
        /// </summary>
        public RegistryPerformanceEntry(PerformanceCategory category, RegistryHive hive, RegistryView view, RegistryValueKind valueKind, String path, string keyName, List<object> values, IAbLog log)
        {
            this.log = log;
            this._regKeyItems = new List<RegKeyItem>();
            this._category = category;
            RegKeyItem item = new RegKeyItem(hive,view,valueKind,path,keyName,values,log);
            this.RegKeyItems.Add(item);

        }
      
        /// <summary>
        /// The new item reuses the entry's logger. Change writes to it, but checkStatus never reads
        /// it.
        /// </summary>
        public void addAlternativeRegKey(RegistryHive hive, RegistryView view, RegistryValueKind kind, string path, string keyName, List<object> values)
        {
            RegKeyItem alternative = new RegKeyItem(hive,view,kind,path,keyName,values,log);
            this.RegKeyItems.Add(alternative);
        }

        public void Change(object value)
        {
            // One item gets the value directly, and several each get the same value. With no
            // items, nothing is written.
            if (RegKeyItems.Count == 1)
            {
                RegKeyItems[0].CurrentValue = value;
            }
            else if (RegKeyItems.Count > 1)
            {
                for (int i = 0; i < RegKeyItems.Count; i++)
                {
                    RegKeyItems[i].CurrentValue = value;
                    // A VisualFXSetting item is overwritten with 3 right after taking the shared
                    // value.
                    if (RegKeyItems[i].KeyName.Equals("VisualFXSetting"))
                        RegKeyItems[i].CurrentValue = 3;
                }
            }

            // Assigning the result raises IsEnabled, so bound views refresh after the write.
            IsEnabled = checkStatus();
        }

        /// <summary>
        /// Returns true if the name of any item, not only the first, is on the inverse list.
        /// </summary>
        private bool inverseValueLogic(RegistryPerformanceEntry entry)
        {
            foreach (RegKeyItem item in entry.RegKeyItems)
            {
                if (ValueProvider.InverseLogic.Contains(item.KeyName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A missing value, or any value other than Y, N, 1 or 0, reports false whatever the
        /// inversion. Example: NtfsDisableLastAccessUpdate stored as 1 gives "1", and because that
        /// name is inverted the result is false.
        /// </summary>
        private bool checkStatus()
        {
            if(RegKeyItems != null)
                if (RegKeyItems.Count > 0)
                    if (RegKeyItems[0].CurrentValue != null)
                    {
                        string val = RegKeyItems[0].CurrentValue.ToString();
                        if (val.Equals("Y") || val.Equals("1"))
                        {
                            if (inverseValueLogic(this))
                                return false;
                            return true;
                        }
                        else if (val.Equals("N") || val.Equals("0"))
                        {
                            if (inverseValueLogic(this))
                                return true;
                            return false;
                        }
                    }
            return false;
        }
    }

    public static class ValueProvider
    {
        /// <summary>
        /// Names are matched against KeyName by exact, case-sensitive list lookup.
        /// </summary>
        public static List<string> InverseLogic = new List<string>() { "NtfsDisableLastAccessUpdate", "NoResolveSearch", "NtfsDisable8dot3NameCreation", "NoNetCrawling", "LinkResolveIgnoreLinkInfo", "AlwaysUnloadDLL" };
    }
}
