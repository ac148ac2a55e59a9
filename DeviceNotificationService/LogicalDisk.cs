using System;
using System.Collections.Generic;
using System.Management;

namespace DeviceNotificationService
{
    /// <summary>
    /// A volume as Windows reports it through WMI (Win32_LogicalDisk). Public setters keep it XML-serialisable,
    /// so a saved backup job remembers the disks it covers.
    /// </summary>
    public class LogicalDisk
    {
        /// <summary>
        /// Win32_LogicalDisk.DriveType values.
        /// </summary>
        public enum DriveTypes
        {
            Unknown = 0,
            NoRootDirectory = 1,
            Removable = 2,
            Fixed = 3,
            Network = 4,
            CompactDisc = 5,
            RamDisk = 6
        }

        private static Action<string> s_log;

        public static void setLog(Action<string> log)
        {
            s_log = log;
        }

        public string DeviceID { get; set; }

        public string Name { get; set; }

        public string VolumeName { get; set; }

        public string VolumeSerialNumber { get; set; }

        public string FileSystem { get; set; }

        public DriveTypes DriveType { get; set; }

        public bool HasVolumeSerialNumber
        {
            get { return !string.IsNullOrEmpty(VolumeSerialNumber); }
        }

        public bool IsNtfs()
        {
            return FileSystem != null && FileSystem.ToUpper() == "NTFS";
        }

        /// <summary>
        /// The volumes of this machine; without full, only those that hold a medium (a file system). A failing
        /// query is logged and gives the disks read so far.
        /// </summary>
        public static List<LogicalDisk> GetDisks(bool full)
        {
            var disks = new List<LogicalDisk>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT DeviceID, Name, VolumeName, VolumeSerialNumber, FileSystem, DriveType FROM Win32_LogicalDisk"))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        var disk = new LogicalDisk
                        {
                            DeviceID = (string)item["DeviceID"],
                            Name = (string)item["Name"],
                            VolumeName = (string)item["VolumeName"],
                            VolumeSerialNumber = (string)item["VolumeSerialNumber"],
                            FileSystem = (string)item["FileSystem"],
                            DriveType = (DriveTypes)Convert.ToInt32(item["DriveType"])
                        };
                        if (full || disk.FileSystem != null)
                        {
                            disks.Add(disk);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (s_log != null) s_log(string.Format("LogicalDisk.GetDisks: {0}", e));
            }
            return disks;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(VolumeName) ? Name : string.Format("{0} ({1})", Name, VolumeName);
        }
    }
}
