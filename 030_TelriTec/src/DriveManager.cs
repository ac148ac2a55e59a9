/*
 * Maps Windows storage between physical drives, partitions and logical volumes by running WMI
 * "ASSOCIATORS OF" queries and copying the results into model objects. One public path goes from a
 * drive to its partitions to their volumes, and the other goes from a volume to its partition to
 * its drive. Each query result is rebound by its path string to a fresh ManagementObject. Every
 * property is then read through InfoHelper.getWMIObject with the shared logger. That logger,
 * supplied at construction, is the only state the class keeps.
 */
using TelriTec.Helper;
using TelriTec.Models.Hardware;
using TelriTec.Models.Software;
using AbLog.Interfaces;
using System.Collections.Generic;
using System.Management;

namespace TelriTec
{
    public class DriveManager
    {
        /// <summary>
        /// Injected logger passed into every InfoHelper.getWMIObject call below; it is never
        /// replaced after construction.
        /// </summary>
        private IAbLog log;

        public DriveManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Two chained lookups, from volume to partition and from partition to physical drive; a
        /// volume with no partition yields null, and other failures carry into the second step.
        /// </summary>
        public DiskDrive getHarddiskByLogicalDisk(LogicalDisk ldisk)
        {
            DiskPartition partition = getPartitionByLogicalDisk(ldisk);
            if (partition == null)
                return null;
            return getDiskDriveByPartition(partition);
        }

        /// <summary>
        /// Walks from the drive to its partitions and then from each partition to its volumes,
        /// returning one flat list. A drive whose query yields no partitions gives an empty list,
        /// because the second step loops over nothing.
        /// </summary>
        public List<LogicalDisk> getLogicalDisksFromDiskDrive(DiskDrive dDrive)
        {
            List<DiskPartition> partitions = getPartitions(dDrive);
            return getLogicalDisks(partitions);
        }

        private List<DiskPartition> getPartitions(DiskDrive dDrive)
        {
            List<DiskPartition> dPartitions = new List<DiskPartition>();
            // The drive's DeviceId is placed inside the object path, so the query returns only
            // partitions linked to that drive through Win32_DiskDriveToDiskPartition.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + dDrive.DeviceId + "'} " +
                "WHERE AssocClass = Win32_DiskDriveToDiskPartition");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                // For a ManagementObject, ToString returns its WMI path, and a new
                // ManagementObject bound to that path is the object whose properties are read.
                var path = queryObj.ToString();
                var o = new ManagementObject();
                o.Path = new ManagementPath(path);
                // Each property is fetched separately through the helper, so one partition costs
                // four property reads on top of the association query.
                var p = new DiskPartition()
                {
                    Name = InfoHelper.getWMIObject<string>(o, "Name", log),
                    Size = InfoHelper.getWMIObject<ulong>(o, "Size", log),
                    DeviceId = InfoHelper.getWMIObject<string>(o, "DeviceID", log),
                    StartingOffset = InfoHelper.getWMIObject<ulong>(o, "StartingOffset", log)
                };
                dPartitions.Add(p);
            }
            return dPartitions;
        }

        private List<LogicalDisk> getLogicalDisks(List<DiskPartition> partitions)
        {
            List<LogicalDisk> logicalDisks = new List<LogicalDisk>();
            foreach (var partition in partitions)
            {
                // Runs one association query per partition and appends results in partition order,
                // so the list groups volumes by the partition they came from.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "ASSOCIATORS OF {Win32_DiskPartition.DeviceID=\"" + partition.DeviceId + "\"} " +
                    "WHERE AssocClass = Win32_LogicalDiskToPartition");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    var path = queryObj.ToString();
                    var o = new ManagementObject();
                    o.Path = new ManagementPath(path);
                    var l = new LogicalDisk()
                    {
                        Caption = InfoHelper.getWMIObject<string>(o, "Caption", log),
                        Size = InfoHelper.getWMIObject<ulong>(o, "Size", log),
                        DriveType = InfoHelper.getWMIObject<uint>(o, "DriveType", log).ToString(),
                        VolumeName = InfoHelper.getWMIObject<string>(o, "VolumeName", log),
                        FreeSpace = InfoHelper.getWMIObject<ulong>(o, "FreeSpace", log),
                        FileSystem = InfoHelper.getWMIObject<string>(o, "FileSystem", log),
                        DeviceId = InfoHelper.getWMIObject<string>(o, "DeviceID", log)
                    };
                    logicalDisks.Add(l);
                }
            }

            return logicalDisks;
        }

        private DiskPartition getPartitionByLogicalDisk(LogicalDisk ldisk)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "ASSOCIATORS OF {Win32_LogicalDisk.DeviceID=\"" + ldisk.DeviceId + "\"} " +
                    "WHERE AssocClass = Win32_LogicalDiskToPartition");
            // If the query returns nothing, path stays empty and null is returned.
            string path = "";
            // If the volume is linked to several partitions, each pass overwrites path, so only
            // the last one returned is used.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                path = queryObj.ToString();
            }
            if (path == "")
                return null;
            // The partition is rebound by path before reading, as in getPartitions, so the
            // returned object carries the same four fields.
            var o = new ManagementObject();
            o.Path = new ManagementPath(path);
            return new DiskPartition()
            {
                Name = InfoHelper.getWMIObject<string>(o, "Name", log),
                Size = InfoHelper.getWMIObject<ulong>(o, "Size", log),
                DeviceId = InfoHelper.getWMIObject<string>(o, "DeviceID", log),
                StartingOffset = InfoHelper.getWMIObject<ulong>(o, "StartingOffset", log),
            };
        }

        private DiskDrive getDiskDriveByPartition(DiskPartition partition)
        {
            // Uses the same drive-to-partition association class as getPartitions, but enters it
            // from the partition side to reach the owning drive.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "ASSOCIATORS OF {Win32_DiskPartition.DeviceID=\"" + partition.DeviceId + "\"} " +
                    "WHERE AssocClass = Win32_DiskDriveToDiskPartition");
            // No associated drive leaves an empty path, and several drives keep only the last one
            // returned.
            string path = "";
            foreach (ManagementObject queryObj in searcher.Get())
            {
                path = queryObj.ToString();
            }
            var o = new ManagementObject();
            o.Path = new ManagementPath(path);
            // Most fields copy WMI properties of the same name. The exception is Firmware, which
            // is read from the WMI FirmwareRevision property. Geometry values are read as uint or
            // ulong, matching the types used for each property.
            return new DiskDrive()
            {
                Caption = InfoHelper.getWMIObject<string>(o, "Caption", log),
                Manufacturer = InfoHelper.getWMIObject<string>(o, "Manufacturer", log),
                InterfaceType = InfoHelper.getWMIObject<string>(o, "InterfaceType", log),
                Firmware = InfoHelper.getWMIObject<string>(o, "FirmwareRevision", log),
                Description = InfoHelper.getWMIObject<string>(o, "Description", log),
                Partitions = InfoHelper.getWMIObject<uint>(o, "Partitions", log),
                TotalHeads = InfoHelper.getWMIObject<uint>(o, "TotalHeads", log),
                TotalCylinders = InfoHelper.getWMIObject<ulong>(o, "TotalCylinders", log),
                TotalSectors = InfoHelper.getWMIObject<ulong>(o, "TotalSectors", log),
                TotalTracks = InfoHelper.getWMIObject<ulong>(o, "TotalTracks", log),
                BytesPerSector = InfoHelper.getWMIObject<uint>(o, "BytesPerSector", log),
                SectorsPerTrack = InfoHelper.getWMIObject<uint>(o, "SectorsPerTrack", log),
                TracksPerCylinder = InfoHelper.getWMIObject<uint>(o, "TracksPerCylinder", log),
                Size = InfoHelper.getWMIObject<ulong>(o, "Size", log),
                DeviceId = InfoHelper.getWMIObject<string>(o, "DeviceID", log)
            };
        }
    }
}
