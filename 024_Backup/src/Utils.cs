/*
 * Lists the machine's logical disks and tags NTFS volumes that failed a disk check by setting
 * their FileSystem to "BAD_NTFS". Check results are remembered by volume serial in
 * Settings.NTFS_DISKS, so each NTFS volume is checked only once. Later calls reuse the stored
 * result.
 */
using DeviceNotificationService;
using System;
using System.Collections.Generic;

namespace Backup
{
    static class Utils
    {
        /// <summary>
        /// Returns every disk from LogicalDisk.GetDisks, non-NTFS ones included; only the
        /// FileSystem text of NTFS entries may change.
        /// </summary>
        public static List<LogicalDisk> GetDisks(bool full = true)
        {
            List<LogicalDisk> l = LogicalDisk.GetDisks(full);

            List<LogicalDisk> new_ntfs_disks = new List<LogicalDisk>();
            foreach (LogicalDisk current_disk in l)
            {
                if (current_disk.FileSystem != null && current_disk.FileSystem.ToUpper() == "NTFS")
                {
                    bool fsIsNull = true;

                    // A volume with a stored result is not rechecked; a stored failure only
                    // relabels it.
                    foreach (Settings.NtfsDisk disk in Settings.NTFS_DISKS)
                    {
                        if (disk.VolumeSerialNumber == current_disk.VolumeSerialNumber)
                        {
                            fsIsNull = false;
                            if (disk.IsOk == false)
                            {
                                current_disk.FileSystem = "BAD_NTFS";
                            }
                        }
                    }

                    if (fsIsNull == true)
                    {
                        new_ntfs_disks.Add(current_disk);
                    }
                }
            }


            // Unknown volumes are checked through CheckDiskViewer, one after another, and each
            // result is added to the list before any relabeling.
            foreach (LogicalDisk ntfs_disk in new_ntfs_disks)
            {
                bool result = Backup.View.Windows.CheckDiskViewer.CheckDisk(ntfs_disk);

                Settings.NTFS_DISKS.Add(new Settings.NtfsDisk()
                {
                    VolumeSerialNumber = ntfs_disk.VolumeSerialNumber,
                    IsOk = result
                });

                if (result == false)
                {
                    ntfs_disk.FileSystem = "BAD_NTFS";
                }
            }
            // The settings are written once per call, and only when something new was checked.
            if (new_ntfs_disks.Count > 0)
                Settings.SaveNtfsDisks();

            return l;
        }
    }
}
