/*
 * Runs a set of system checks, each returning a DiscoveryEntry whose nullable value means present
 * or enabled (true), absent or disabled (false), or undetermined (null). The checks read Windows
 * service states through CheckServiceState, registry policy keys, network interfaces, drive and
 * printer lists and autostart entries, and some combine several of these sources. A few checks
 * return null instead of an entry on Windows versions they do not apply to, and
 * SystemCrawlerController drops those. Apart from the log, the class keeps no state between calls,
 * so the checks can run in any order.
 */
using AbCommons.Helper;
using AbCommons.Models;
using TelriTec;
using TelriTec.Models.Periphery;
using AbLog;
using AbLog.Interfaces;
using AbServiceManager;
using AbServiceManager.Model;
using VelneRa.Interfaces;
using VelneRa;
using Microsoft.Win32;
using SystemCrawler.HDDCheck;
using SystemCrawler.model;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.IO;

namespace SystemCrawler
{
    class CrawlerService
    {
        private IAbLog log;

        public CrawlerService(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Looks for the drive whose root name equals the root of the system directory, for example
        /// "C:\" for "C:\Windows\System32". It maps that drive's determined type to true for SSD or
        /// false for non-SSD. Any other type, or no matching drive, leaves the value null, and if
        /// several drives match, the last one with a known type decides.
        /// </summary>
        public DiscoveryEntry isSSD()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_SSD,
                isStatic = true
            };

            HDDType hddType = new HDDType(log);
            List<Hdd> hardDrives = hddType.getDrives(true);
            string sysRoot = Path.GetPathRoot(Environment.SystemDirectory);

            bool? returnValue = null;
            foreach (var drive in hardDrives)
            {
                if (drive.di.Name.Equals(sysRoot))
                {
                    switch (drive.determinedType)
                    {
                        case Hdd.HddDeterminedType.SSD:
                            returnValue = true;
                            break;
                        case Hdd.HddDeterminedType.NON_SSD:
                            returnValue = false;
                            break;
                        default:
                            break;
                    }
                }
            }

            entry.value = returnValue;
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            return entry;
        }

        /// <summary>
        /// Classifies each printer by its port name. A port starting with LPT, USB or COM sets
        /// true, and so does any port not starting with PORTPROMPT:, nul: or SHRFAX:. Once true,
        /// the value never goes back to false, so one such printer is enough: ports "nul:" and
        /// "USB001" give true, while only "nul:" and "SHRFAX:" give false.
        /// </summary>
        public DiscoveryEntry hasPrinter()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_PRINTERS,
                isStatic = true
            };
            AbInfoController infoController = new AbInfoController(log);
            List<Printer> printers = infoController.getPrinter();

            bool? returnValue = null;

            if (printers.Capacity > 0)
            {
                returnValue = false;
            }

            foreach (Printer printerinfo in printers)
            {
                string physicalPortName = printerinfo.PortName;
                if (physicalPortName.StartsWith("LPT") || physicalPortName.StartsWith("USB") || physicalPortName.StartsWith("COM"))
                {
                    //hardwareport --> is physical printer found
                    returnValue = true;
                }
                else
                {
                    if (!physicalPortName.StartsWith("PORTPROMPT:") && !physicalPortName.StartsWith("nul:") && !physicalPortName.StartsWith("SHRFAX:"))
                    {
                        //every other printer-port is network-port
                        returnValue = true;
                    }
                }
            }
            entry.value = returnValue;
            entry.Indication = new IndicationEnum[] { IndicationEnum.WMI };
            return entry;
        }

        /// <summary>
        /// Running state of the stisvc service from CheckServiceState, or null when that service is
        /// not found.
        /// </summary>
        public DiscoveryEntry hasScannerOrDigiCam()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_SCANNER_DIGICAM,
                isStatic = true,
                value = CheckServiceState("stisvc")
            };
            // new IndicationEnum[1] makes a one-element array holding the enum's default value
            // rather than a named source; the other service-only checks below do the same.
            entry.Indication = new IndicationEnum[1];
            return entry;
        }

        /// <summary>
        /// Reads nothing from the system: the value is always null, so the entry only carries its
        /// name and indication.
        /// </summary>
        public DiscoveryEntry hasMultipleUsers()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_MORE_USERACCOUNTS,
                isStatic = true,
                value = null
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            return entry;
        }
      
        /// <summary>
        /// Running state of WMPNetworkSvc; unlike the checks above it, this entry is marked not
        /// static.
        /// </summary>
        public DiscoveryEntry isMediaShared()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_MEDIA_SHARED,
                value = CheckServiceState("WMPNetworkSvc"),
                isStatic = false,
            };
            entry.Indication = new IndicationEnum[1];
            return entry;
        }
        /// <summary>
        /// Combines two sources: the running state of "iPod Service" and an autostart entry named
        /// exactly "ITunes Helper". Any true source gives true. Otherwise any source that could be
        /// determined gives false, and the value is null only when both are unknown. For example, a
        /// missing service (null) with a non-empty autostart list lacking that name gives false.
        /// </summary>
        public DiscoveryEntry hasItunes()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_ITUNES
            };

            bool? autostartEntryEx = null;
            bool? serviceEx = CheckServiceState("iPod Service");

            VelneRaController controller = new VelneRaController();
            List<IAutostartEntry> entries = controller.GetAutostartEntries(false).Items;
            // autostartEntryEx ends true if any entry matches, false if the list has entries but
            // none matches, and stays null for an empty list. The else-if keeps a match found
            // earlier from being reset by later entries.
            foreach(VelneRa.Interfaces.IAutostartEntry autostartEntry in entries){
                if (autostartEntry.Name.Equals("ITunes Helper"))
                {
                    autostartEntryEx = true;
                }
                else if (autostartEntryEx != true)
                {
                    autostartEntryEx = false;
                }
            }
            if (autostartEntryEx == true || serviceEx == true)
            {
                entry.value = true;
            }
            else if (autostartEntryEx != null || serviceEx != null)
            {
                entry.value = false;
            }
            else
            {
                entry.value = null;
            }
            entry.Indication = new IndicationEnum[] { IndicationEnum.Service, IndicationEnum.Autostart };
            entry.isStatic = false;
            return entry;
        }

        /// <summary>
        /// Running state of TabletInputService, or null when the service is not found.
        /// </summary>
        public DiscoveryEntry hasTabletPens()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_TABLETPEN,
                isStatic = true,
                value = CheckServiceState("TabletInputService")
            };
            entry.Indication = new IndicationEnum[1];
            return entry;
        }

        /// <summary>
        /// Running state of WerSvc, with the same null rule as the other service checks.
        /// </summary>
        public DiscoveryEntry reportErrorsToMicrosoft()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_ERROR_REPORTING_ENABLED,
                isStatic = false
            };

            entry.Indication = new IndicationEnum[1];
            entry.value = CheckServiceState("WerSvc");
            return entry;
        }

        /// <summary>
        /// Returns an entry only on Windows 7; on every other version it returns null, which
        /// CrawlSystem filters out. With the Sidebar policy key present, a TurnOffSidebar value
        /// above zero gives false and a missing or zero value gives true. Without the key, the
        /// value is null.
        /// </summary>
        public DiscoveryEntry hasVistaSidebar()
        {
            if (WindowsVersionHelper.Version == WindowsVersion.Win7)
            {
                DiscoveryEntry entry = new DiscoveryEntry
                {
                    Name = CrawlerCheckStrings.HAS_VISTA_SIDEBAR,
                    isStatic = false
                };
                RegistryKey firewallKeyStandardProfile = null;

                if ((firewallKeyStandardProfile = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Windows\Sidebar")) != null)
                {
                    if (firewallKeyStandardProfile.GetValue("TurnOffSidebar") != null && (int)firewallKeyStandardProfile.GetValue("TurnOffSidebar") > 0)
                    {
                        entry.value = false;
                    }
                    else
                    {
                        entry.value = true;
                    }
                }
                else
                {
                    entry.value = null;
                }

                entry.Indication = new IndicationEnum[] { IndicationEnum.Registry };
                return entry;
            }
            return null;
        }

        /// <summary>
        /// Reads EnableFirewall from the standard-profile key under CurrentControlSet and falls
        /// back to the group-policy key only when the first key does not exist. A value whose text
        /// is "1" gives true and any other value gives false. When neither key exists, or the
        /// chosen key lacks EnableFirewall, getFirewallBackupSolution decides.
        /// </summary>
        public DiscoveryEntry isWinFirewallActive()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_WIN_FIREWALL_ENABLED,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Registry, IndicationEnum.Service, IndicationEnum.Other };

            RegistryKey firewallKeyLocal = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\StandardProfile");
            RegistryKey firewallKeyBasic = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\WindowsFirewall\StandardProfile");

            RegistryKey firewallKey = null;

            if (firewallKeyLocal != null)
            {
                firewallKey = firewallKeyLocal;
            }
            else if (firewallKeyBasic != null)
            {
                firewallKey = firewallKeyBasic;
            }
            
            if (firewallKey != null)
            {
                object enabled = firewallKey.GetValue("EnableFirewall");
                if (enabled != null)
                {
                    entry.value = enabled.ToString().Equals("1") ? true : false;
                }
                else 
                {
                    entry = getFirewallBackupSolution(entry);
                }
            }
            else 
            {
                entry = getFirewallBackupSolution(entry);
            }
            return entry;
        }

        /// <summary>
        /// Writes into the given entry and returns it. Each step overwrites the value of the one
        /// before: first the MpsSvc state if known, then the WinDefend state if known, then the
        /// profile state read by FireWallManager. The final value is therefore the FireWallManager
        /// result when its construction succeeds, and null when it throws.
        /// </summary>
        public DiscoveryEntry getFirewallBackupSolution(DiscoveryEntry entry)
        {
            bool? serviceFirewall = CheckServiceState("MpsSvc");
            bool? serviceDefender = CheckServiceState("WinDefend");
            FireWallManager fireWallManager;

            if (serviceFirewall != null)
            {
                entry.value = serviceFirewall;
            }
            if (serviceDefender != null)
            {
                entry.value = serviceDefender;
            }

            try
            {
                fireWallManager = new FireWallManager();
                entry.value = fireWallManager.IsWinFWEnabled;
            }
            catch (Exception)
            {
                entry.value = null;
            }
            
            return entry;
        }

        /// <summary>
        /// On Windows 11 this returns null, so CrawlSystem drops the entry. Otherwise it reads the
        /// NoAutoUpdate policy: "1" gives false, "0" gives true only while wuauserv is running, and
        /// "0" with that service stopped or absent leaves the value at its default null. Any other
        /// value, a missing value or a missing or unreadable key also gives null.
        /// </summary>
        public DiscoveryEntry isWinUpdatesEnabled()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_WIN_UPDATE_ENABLED,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Registry };

            if(WindowsVersionHelper.Version == WindowsVersion.Win11)
            {
                return null;
            }

            RegistryKey updates = null;
            // An exception while opening the key is logged and then handled like a missing key.
            try {
                updates = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\Windows\WindowsUpdate\AU");
            }
            catch (Exception e) {
                log.Error(e.Message);
            }

            if (updates != null)
            {
                object noAutoUpdate = updates.GetValue("NoAutoUpdate");
                if (noAutoUpdate != null)
                {
                    if (noAutoUpdate.ToString().Equals("0"))
                    {
                        if (CheckServiceState("wuauserv") == true)
                        {
                            entry.value = true;
                        }
                    }
                    else if (noAutoUpdate.ToString().Equals("1"))
                    {
                        entry.value = false;
                    }
                    else
                    {
                        entry.value = null;
                    }
                }
                else
                {
                    entry.value = null;
                }
            }
            else
            {
                entry.value = null;
            }

            return entry;
        }

        /// <summary>
        /// Reads the W32Time Type setting. "NTP" gives true only when InternetHelper reports online
        /// and NtpServer is longer than five characters, otherwise null; a 6-character server
        /// string passes and a 5-character one does not. "NoSync" gives false. Any other Type, no
        /// Type, or a missing key leaves the value null.
        /// </summary>
        public DiscoveryEntry syncSystemTimeViaInternet()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_TIME_SYNC_ENABLED,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Registry };

            RegistryKey parameters = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\Parameters");
            if (parameters != null)
            {
                if (parameters.GetValue("Type") != null && parameters.GetValue("Type").Equals("NTP"))
                {
                    if(InternetHelper.IsOnline && parameters.GetValue("NtpServer")!=null 
                        && parameters.GetValue("NtpServer").ToString().Length>5)
                    {
                        entry.value = true;
                    }
                    else
                    {
                        entry.value = null;
                    }

                }
                else if (parameters.GetValue("Type") != null && parameters.GetValue("Type").Equals("NoSync"))
                {
                    entry.value = false;
                }
            }
            else
            {
                entry.value = null;
            }
            return entry;
        }

        /// <summary>
        /// Offline according to InternetHelper gives null. Online, the first 802.11 wireless
        /// interface that is up and has both sent and received more than zero bytes gives true. If
        /// no interface qualifies, the value is false, even when the machine is online over a wired
        /// link.
        /// </summary>
        public DiscoveryEntry isWifiActive()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_WIFI_ENABLED,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            if (InternetHelper.IsOnline)
            {
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach(NetworkInterface networkInterface in networkInterfaces)
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 &&
                    networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        IPInterfaceStatistics interfaceStatistic = networkInterface.GetIPStatistics();

                        if (interfaceStatistic.BytesSent > 0 && interfaceStatistic.BytesReceived > 0)
                        {
                            entry.value = true;
                            return entry;
                        }
                    }
                }
                entry.value = false;
                return entry;
            }
            entry.value = null;
            return entry;
        }

        /// <summary>
        /// Running state of the WSearch service, or null when it is not found.
        /// </summary>
        public DiscoveryEntry useWinSearchAndServiceIndex()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_SEARCH_INDEXING_ENABLED,
                isStatic = false,
                value = CheckServiceState("WSearch")

            };
            entry.Indication = new IndicationEnum[1];
            return entry;
        }

        /// <summary>
        /// This and the next three design-performance checks read nothing from the system and
        /// always report null.
        /// </summary>
        public DiscoveryEntry hasDesignPerformanceHigh()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_HIGH,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            entry.value = null;
            return entry;
        }

        public DiscoveryEntry hasDesignPerformanceMidHigh()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_HIGH,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            entry.value = null;
            return entry;
        }

        public DiscoveryEntry hasDesignPerformanceMidLow()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_MID_LOW,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            entry.value = null;
            return entry;
        }

        public DiscoveryEntry hasDesignPerformanceLow()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_DESIGN_PERFORMANCE_LOW,
                isStatic = false
            };
            entry.Indication = new IndicationEnum[] { IndicationEnum.Other };
            entry.value = null;
            return entry;
        }

        /// <summary>
        /// Running state of the SDRSVC service, or null when it is not found.
        /// </summary>
        public DiscoveryEntry isBackupActive()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.IS_BACKUP_ENABLED,
                isStatic = false,
                value = CheckServiceState("SDRSVC")
            };
            entry.Indication = new IndicationEnum[1];
            return entry;
        }

        /// <summary>
        /// Returns an entry only on Windows 8.1 and Windows 10 and null elsewhere. A missing
        /// Personalization policy key gives null.
        /// </summary>
        public DiscoveryEntry isLockScreenActive()
        {
            if (WindowsVersionHelper.Version == WindowsVersion.Win8_1 || WindowsVersionHelper.Version == WindowsVersion.Win10)
            {
                DiscoveryEntry entry = new DiscoveryEntry
                {
                    Name = CrawlerCheckStrings.IS_LOCKSCREEN_ENABLED,
                    isStatic = false
                };
                entry.Indication = new IndicationEnum[] { IndicationEnum.Registry };

                RegistryKey lockScreen = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\Personalization");

                if (lockScreen != null)
                {
                    // A missing NoLockScreen counts as 0. A value of 1 sets false, since the
                    // policy disables the lock screen.
                    int lockScreenEnabled = lockScreen.GetValue("NoLockScreen") != null ? (int)lockScreen.GetValue("NoLockScreen") : 0;

                    if (lockScreenEnabled != 1)
                    {
                        entry.value = true;
                    }
                    else
                    {
                        entry.value = false;
                    }
                }
                else
                {
                    entry.value = null;
                }
                return entry;
            }
            return null;
        }

        /// <summary>
        /// Running state of VMAuthdService, or null when it is not found.
        /// </summary>
        public DiscoveryEntry HasVMWare()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.HAS_VM_WARE,
                isStatic = false,
                value = CheckServiceState("VMAuthdService")
            };
            entry.Indication = new IndicationEnum[1];
            return entry;
         }

        /// <summary>
        /// Running state of MozillaMaintenance, or null when it is not found.
        /// </summary>
        public DiscoveryEntry UseFirefoxOrThunderbird()
        {
            DiscoveryEntry entry = new DiscoveryEntry
            {
                Name = CrawlerCheckStrings.USE_MOZILLA,
                isStatic = false,
                value = CheckServiceState("MozillaMaintenance")
            };
            entry.Indication = new IndicationEnum[1];
            return entry;
        }

        /// <summary>
        /// Maps a service looked up by name to a tri-state: true if it is running, false if it is
        /// found in any other state, and null if getService returns null. A new AbServiceController
        /// is created on every call.
        /// </summary>
        private bool? CheckServiceState(string serviceName)
        {
            AbServiceController controller = new AbServiceController(log);
            WindowsService service = controller.getService(serviceName);
            if (service != null)
            {
                if (service.IsRunning)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return null;
        }
    }
}
