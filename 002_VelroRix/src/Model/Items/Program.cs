/*
 * Represents one installed program and keeps its data bindable by raising PropertyChanged from
 * each setter. The constructors check every path they are given, throw ArgumentException on the
 * first failing check, then read the config file to fill the installed VersionInfo, internal name
 * and, for AbCore2 and Electron, the purpose. The config format depends on Type, and each format
 * has its own ComputeVersion and ComputeLicense overload. A ZipUpdateWatcher on the program data
 * folder rereads the config after zip updates, and a failed reread removes the program from
 * App.InstallManager.Programs. For programs without an install date, the date is read from an XML
 * settings file in local app data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbDownloader;
using AbLog;
using VelroRix.Helper;
using VelroRix.View;
using VelroRix.View.Controls;
using VelroRix.ViewModel;
using AbZip;
using Microsoft.Win32;
using Timer = System.Timers.Timer;

namespace VelroRix.Model.Items
{
    public class Program : INotifyPropertyChanged
    {
        public readonly string ConfigFilePath;
        public readonly string ProgramDataLocation;
        private string _publisher;
        private string _installLocation;
        private string _internalName;
        private DateTime? _installDate;
        private string _executable;
        private Purpose? _purpose;
        private string _displayIcon;
        private RegistryKey _uninstallRegistryKey;
        private VersionInfo _updateVersionInfo;
        private ZipUpdateWatcher _zipUpdateWatcher;
        private VersionInfo _installedVersionInfo;
        public static readonly string MelvaLioPromoTag = "DalvoLix";

        /// <summary>
        /// Computed, so the UpdateVersionInfo setter and UpdateVersionInfoOnPropertyChanged raise
        /// its change notice; false when there is no update info or it is marked Ignored.
        /// </summary>
        public bool UpdateAvailable => UpdateVersionInfo != null && !UpdateVersionInfo.Ignored;
        /// <summary>
        /// Case-sensitive substring test on the installed PromoTag; false when there is no
        /// installed info or no tag.
        /// </summary>
        public bool IsMelvaLio => InstalledVersionInfo?.PromoTag != null && InstalledVersionInfo.PromoTag.Contains(MelvaLioPromoTag);
        public int AppId { get; set; }
        public Purpose? Purpose
        {
            get => _purpose;
            set
            {
                if (_purpose == value) return;
                _purpose = value;
                OnPropertyChanged();
            }
        }

        public string Publisher
        {
            get => _publisher;
            set
            {
                if (_publisher == value) return;
                _publisher = value;
                OnPropertyChanged();
            }
        }

        public string InstallLocation
        {
            get => _installLocation;
            set
            {
                if (_installLocation == value) return;
                _installLocation = value;
                OnPropertyChanged();
            }
        }

        public DateTime? InstallDate
        {
            get => _installDate;
            set
            {
                if (_installDate == value) return;
                _installDate = value;
                OnPropertyChanged();
            }
        }

        public string Executable
        {
            get => _executable;
            set
            {
                if (_executable == value) return;
                _executable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike most setters here, this one raises PropertyChanged on every assignment, even when
        /// the same key is set again.
        /// </summary>
        public RegistryKey UninstallRegistryKey
        {
            get => _uninstallRegistryKey;
            set
            {
                _uninstallRegistryKey = value;
                OnPropertyChanged();
            }
        }

        public string DisplayIcon
        {
            get => _displayIcon;
            set
            {
                if (_displayIcon == value) return;
                _displayIcon = value;
                OnPropertyChanged();
            }
        }

        public string InternalName
        {
            get => _internalName;
            set
            {
                if (_internalName == value) return;
                _internalName = value;
                OnPropertyChanged();
            }
        }

        public AbCore Type { get; }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old VersionInfo to the new one, so a
        /// change inside the current update info (for example Ignored) is reported as a change of
        /// UpdateVersionInfo and UpdateAvailable, and a replaced instance no longer raises events
        /// through this program.
        /// </summary>
        public VersionInfo UpdateVersionInfo
        {
            get => _updateVersionInfo;
            set
            {
                if (_updateVersionInfo != null)
                {
                    UpdateVersionInfo.PropertyChanged -= UpdateVersionInfoOnPropertyChanged;
                }

                _updateVersionInfo = value;

                if (_updateVersionInfo != null)
                {
                    UpdateVersionInfo.PropertyChanged += UpdateVersionInfoOnPropertyChanged;
                }

                OnPropertyChanged();
                OnPropertyChanged(nameof(UpdateAvailable));
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment; ReadConfigFile assigns a new instance on
        /// each successful read.
        /// </summary>
        public VersionInfo InstalledVersionInfo
        {
            get => _installedVersionInfo;
            set
            {
                _installedVersionInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Checks run in order and the first failure throws ArgumentException with its numbered
        /// message. A null install date is allowed only for AbCore1, and the program data folder
        /// must exist only for AbCore2 and Electron. In this overload only AbCore2 starts the zip
        /// watcher.
        /// </summary>
        public Program(int appId, RegistryKey uninstallRegistryKey, string displayIcon, string installLocation, DateTime? installDate, AbCore abCore, string executable, string programDataLocation, string configFilePath)
        {
            AppId = appId;
            Type = abCore;
            UninstallRegistryKey = uninstallRegistryKey;
            if (UninstallRegistryKey == null) throw new ArgumentException("#1");

            InstallLocation = installLocation;
            if (string.IsNullOrWhiteSpace(InstallLocation) || !Directory.Exists(InstallLocation)) throw new ArgumentException("#2 (" + InstallLocation + ")");

            InstallDate = installDate;
            if (!installDate.HasValue)
            {
                if (Type != AbCore.AbCore1) throw new ArgumentException("#3");
            }

            DisplayIcon = displayIcon;
            if (string.IsNullOrWhiteSpace(DisplayIcon) || !File.Exists(DisplayIcon)) throw new ArgumentException("#4 (" + DisplayIcon + ")");

            Executable = executable;
            if (string.IsNullOrWhiteSpace(Executable) || !File.Exists(Executable)) throw new ArgumentException("#5 (" + Executable + ")");

            ProgramDataLocation = programDataLocation;
            if (Type == AbCore.AbCore2 || Type == AbCore.AbCoreElectron)
            {
                if (!Directory.Exists(ProgramDataLocation)) throw new ArgumentException("#6 (" + ProgramDataLocation + ")");
            }

            ConfigFilePath = configFilePath;
            if (ConfigFilePath == null) throw new ArgumentException("#7 (" + DisplayIcon + ")");

            // Must run before GetVersionInstallDate, because the settings lookup builds its folder
            // and file name from InternalName, which ReadConfigFile sets.
            if (!ReadConfigFile()) throw new ArgumentException("#8 (" + ConfigFilePath + ")");

            // InstallDate is still null here, so if the settings value cannot be parsed the
            // fallback in GetVersionInstallDate ends at DateTime.Now.
            if (!installDate.HasValue) InstallDate = GetVersionInstallDate(this);

            if (Type == AbCore.AbCore2)
            {
                InitAndStartZipUpdateFileWatcher();
            }
        }
        /// <summary>
        /// Same checks as the other constructor without the registry key check, so
        /// UninstallRegistryKey stays null; here Electron programs also get the zip watcher.
        /// </summary>
        public Program(int appId, string displayIcon, string installLocation, DateTime? installDate, AbCore abCore, string executable, string programDataLocation, string configFilePath)
        {
            AppId = appId;
            Type = abCore;

            InstallLocation = installLocation;
            if (string.IsNullOrWhiteSpace(InstallLocation) || !Directory.Exists(InstallLocation)) throw new ArgumentException("#2 (" + InstallLocation + ")");

            InstallDate = installDate;
            if (!installDate.HasValue)
            {
                if (Type != AbCore.AbCore1) throw new ArgumentException("#3");
            }

            DisplayIcon = displayIcon;
            if (string.IsNullOrWhiteSpace(DisplayIcon) || !File.Exists(DisplayIcon)) throw new ArgumentException("#4 (" + DisplayIcon + ")");

            Executable = executable;
            if (string.IsNullOrWhiteSpace(Executable) || !File.Exists(Executable)) throw new ArgumentException("#5 (" + Executable + ")");

            ProgramDataLocation = programDataLocation;
            if (Type == AbCore.AbCore2 || Type == AbCore.AbCoreElectron)
            {
                if (!Directory.Exists(ProgramDataLocation)) throw new ArgumentException("#6 (" + ProgramDataLocation + ")");
            }

            ConfigFilePath = configFilePath;
            if (ConfigFilePath == null) throw new ArgumentException("#7 (" + DisplayIcon + ")");

            if (!ReadConfigFile()) throw new ArgumentException("#8 (" + ConfigFilePath + ")");

            if (!installDate.HasValue) InstallDate = GetVersionInstallDate(this);

            if (Type == AbCore.AbCore2 || Type == AbCore.AbCoreElectron)
            {
                InitAndStartZipUpdateFileWatcher();
            }
        }

        /// <summary>
        /// The watcher is bound to ProgramDataLocation. After each finished zip update the config
        /// is reread, and if that read fails the program takes itself out of the install manager's
        /// list.
        /// </summary>
        private void InitAndStartZipUpdateFileWatcher()
        {
            _zipUpdateWatcher = new ZipUpdateWatcher(ProgramDataLocation);
            _zipUpdateWatcher.ZipUpdateFinished += (a, b) =>
            {
                AbstractApplication.Log.Info("Reloading config file content");
                if (!ReadConfigFile()) App.InstallManager.Programs.Remove(this);
            };
            _zipUpdateWatcher.Start();
        }

        /// <summary>
        /// Returns false when the file is missing, when deserialization yields null, or when any
        /// exception is thrown (logged as "#1"), and true after replacing the version info and
        /// internal name. Purpose is only updated for AbCore2 and Electron configs.
        /// </summary>
        private bool ReadConfigFile()
        {
            try
            {
                //Ignore file watcher stupidness
                if (!File.Exists(ConfigFilePath)) return false;

                // AbCore2 and Electron configs go through AppInformationHelper; every other type
                // is read as AbCore1 JSON.
                if (Type == AbCore.AbCore2 || Type == AbCore.AbCoreElectron)
                {
                    var appInformation = AppInformationHelper.GetAppInformationFromFile(ConfigFilePath);
                    if (appInformation == null) return false;

                    InstalledVersionInfo = ComputeVersion(appInformation);
                    Purpose = appInformation.Purpose;
                    InternalName = appInformation.AppName;
                }
                else
                {
                    var appInformation = SerializationHelper.JsonDeserializeFromFile<AbCore1AppInformation>(ConfigFilePath);
                    if (appInformation == null) return false;

                    InstalledVersionInfo = ComputeVersion(appInformation);
                    InternalName = appInformation.AppName;
                }

                return true;
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("#1 " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Year and PromoTag are passed through as they are; the license comes from Purpose first
        /// and from Features otherwise.
        /// </summary>
        private static VersionInfo ComputeVersion(AppInformation appInformation)
        {
            var year = appInformation.Year;

            return new VersionInfo(appInformation.Version, year, appInformation.PromoTag)
            {
                Features = appInformation.Features,
                License = ComputeLicense(appInformation),
                BuildNumber = appInformation.BuildNumber
            };
        }
        /// <summary>
        /// A version string that is not a number throws here, and ReadConfigFile turns that into
        /// false. A blank Year gives -1; otherwise Convert.ToInt16 is used, so "2021" gives 2021,
        /// while non-numeric text or a value above 32767 throws. Affiliate is used as the promo
        /// tag.
        /// </summary>
        private static VersionInfo ComputeVersion(AbCore1AppInformation appInformation)
        {
            var version = double.Parse(appInformation.Version, CultureInfo.InvariantCulture);
            int year = -1;
            if (!string.IsNullOrWhiteSpace(appInformation.Year)) year = (Convert.ToInt16(appInformation.Year));

            return new VersionInfo(version, year, appInformation.Affiliate)
            {
                License = ComputeLicense(appInformation.License),
                BuildNumber = appInformation.BuildNumber
            };
        }

        /// <summary>
        /// Forwards any change inside the current update info as changes to both dependent
        /// properties.
        /// </summary>
        private void UpdateVersionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(UpdateVersionInfo));
            OnPropertyChanged(nameof(UpdateAvailable));
        }

        /// <summary>
        /// Purpose wins when it maps: Free to Free, Full to Full, Lite to LitePlus; any other
        /// purpose value or null falls through to the feature flags.
        /// </summary>
        private static License ComputeLicense(AppInformation appInformation)
        {
            if (appInformation.Purpose != null)
            {
                var purpose = appInformation.Purpose;
                if (purpose != null)
                {
                    switch (purpose)
                    {
                        case AbCommons.Models.Purpose.Free:
                            return License.Free;
                        case AbCommons.Models.Purpose.Full:
                            return License.Full;
                        case AbCommons.Models.Purpose.Lite:
                            return License.LitePlus;
                    }
                }
            }

            //Old method ... compute from features
            var features = appInformation.Features;
            if (features != null)
            {
                // Flag patterns over Advertisements, LiteRegistration, TipScreen and Expires: all
                // but Expires gives Free; ads, registration and Expires without TipScreen gives
                // Test; none set gives Full; only ads and registration gives Lite. Any other
                // combination, or null features, ends as Unknown.
                if (features.Advertisements && features.LiteRegistration && features.TipScreen && !features.Expires) return License.Free;
                if (features.Advertisements && features.LiteRegistration && !features.TipScreen && features.Expires) return License.Test;
                if (!features.Advertisements && !features.LiteRegistration && !features.TipScreen && !features.Expires) return License.Full;
                if (features.Advertisements && features.LiteRegistration && !features.TipScreen && !features.Expires) return License.Lite;
            }
            return License.Unknown;
        }
        /// <summary>
        /// Comparison ignores case, so "liteplus" gives LitePlus; "CB" maps to Lite just like
        /// "LITE". Null, blank or any other text gives Unknown.
        /// </summary>
        private static License ComputeLicense(string license)
        {
            if (string.IsNullOrWhiteSpace(license)) return License.Unknown;
            if (license.Equals("LITE", StringComparison.OrdinalIgnoreCase)) return License.Lite;
            if (license.Equals("FULL", StringComparison.OrdinalIgnoreCase)) return License.Full;
            if (license.Equals("FREE", StringComparison.OrdinalIgnoreCase)) return License.Free;
            if (license.Equals("TEST", StringComparison.OrdinalIgnoreCase)) return License.Test;
            if (license.Equals("CB", StringComparison.OrdinalIgnoreCase)) return License.Lite;
            if (license.Equals("LITEPLUS", StringComparison.OrdinalIgnoreCase)) return License.LitePlus;
            return License.Unknown;
        }

        /// <summary>
        /// Public reread of the config; on failure the program is logged and removed from
        /// App.InstallManager.Programs, so callers should not keep using it afterwards.
        /// </summary>
        public void RefreshConfigFileData()
        {
            if (!ReadConfigFile())
            {
                AbstractApplication.Log.Info("Removing program #" + AppId);
                App.InstallManager.Programs.Remove(this);
            }
        }

        /// <summary>
        /// Returns null with a warning for a blank setting name, for AbCore2 programs, when the
        /// settings folder or file is missing, or when no entry matches. Electron programs are not
        /// excluded by this check. The file is InternalName plus ".settings.xml" in the folder
        /// PathHelper returns for InternalName.
        /// </summary>
        public string GetValueFromSettings(string setting, string valueElement)
        {
            if (string.IsNullOrWhiteSpace(setting))
            {
                AbstractApplication.Log.Warn("Trying to get value for invalid setting name for program #" + AppId);
                return null;
            }

            if (Type == AbCore.AbCore2)
            {
                AbstractApplication.Log.Warn("Trying to get AbCore1 settings for AbCore2 (#" + AppId + ")");
                return null;
            }

            var appDataFolder = PathHelper.GetObrotiaLocalAppDataFolder(InternalName);

            if (!Directory.Exists(appDataFolder))
            {
                AbstractApplication.Log.Warn("Could not find settings folder for program #" + AppId);
                return null;
            }

            var settingsFile = Path.Combine(appDataFolder, InternalName + ".settings.xml");

            if (!File.Exists(settingsFile))
            {
                AbstractApplication.Log.Warn("Could not find settings file for program #" + AppId);
                return null;
            }

            // A malformed file makes XDocument.Parse throw, and nothing in this method catches it.
            var settingXDoc = XDocument.Parse(File.ReadAllText(settingsFile));
            // Expected shape: an ArrayOfSettingEntry root with SettingEntry children, each holding
            // a Key and a value element named by valueElement, for example Key
            // "UpdaterInstallDate" with a DateValue element.
            var root = settingXDoc.Element("ArrayOfSettingEntry");
            if (root == null || root.IsEmpty) return null;

            foreach (var settingEntry in root.Elements("SettingEntry"))
            {
                var key = settingEntry.Element("Key");
                // Key match is exact and case-sensitive. A matching entry without the requested
                // value element is skipped and the search goes on, so the first matching entry
                // that has the element wins.
                if (key != null
                    && setting.Equals(key.Value))
                {
                    var valueFound = settingEntry.Element(valueElement);
                    if (valueFound != null) return valueFound.Value;
                }
            }

            AbstractApplication.Log.Warn("Could not find setting " + setting + " for program #" + AppId);
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Finds the first run of four digits and removes that many characters from the end of the
        /// name, then trims, so "Tool 2021" becomes "Tool". A name with no such run is returned
        /// unchanged. A null name throws in Regex.Match.
        /// </summary>
        public static string RemoveYearFromAppName(string name)
        {
            var regex = new Regex("\\d{4}");
            var match = regex.Match(name);
            if (match.Success)
            {
                name = name.Substring(0, name.Length - match.Value.Length).Trim();
            }

            return name;
        }

        /// <summary>
        /// A missing setting gives null, and DateTime.Parse (current culture) then throws; that is
        /// caught and logged at Info level. The fallback is program.InstallDate, or DateTime.Now
        /// when that is null. Exceptions from the settings lookup itself happen before the try and
        /// are not caught here.
        /// </summary>
        public static DateTime GetVersionInstallDate(Program program)
        {
            var value = program.GetValueFromSettings("UpdaterInstallDate", "DateValue");
            try
            {
                return DateTime.Parse(value);
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Info("Error while parsing UpdaterInstallDate for program #" + program.AppId, e);
                return program.InstallDate ?? DateTime.Now;
            }
        }

        /// <summary>
        /// For example InternalName "Tool" and AppId 7 give "Tool (7)".
        /// </summary>
        public override string ToString()
        {
            return InternalName + " (" + AppId + ")";
        }
    }
    
}
