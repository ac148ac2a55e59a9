using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using AbLog.Interfaces;

namespace SystemCrawler.HDDCheck
{
    /// <summary>
    /// Tells solid-state from spinning disks by the media type Windows' storage management reports
    /// for the disk that holds a drive's partition (MSFT_PhysicalDisk.MediaType: 3 HDD, 4 SSD).
    /// </summary>
    public class HDDType
    {
        private const string StorageScope = @"\\.\root\Microsoft\Windows\Storage";
        private const ushort MediaTypeHdd = 3;
        private const ushort MediaTypeSsd = 4;

        private readonly IAbLog log;

        public HDDType(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// The ready drives with their kind; with fixedOnly, removable and network drives are left
        /// out, otherwise removable drives count as probably USB.
        /// </summary>
        public List<Hdd> getDrives(bool fixedOnly)
        {
            List<Hdd> drives = new List<Hdd>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady || (fixedOnly && drive.DriveType != DriveType.Fixed))
                {
                    continue;
                }
                Hdd hdd = new Hdd { di = drive };
                hdd.determinedType = drive.DriveType == DriveType.Removable ? Hdd.HddDeterminedType.PROBABLY_USB : DetermineType(drive);
                drives.Add(hdd);
            }
            return drives;
        }

        private Hdd.HddDeterminedType DetermineType(DriveInfo drive)
        {
            try
            {
                ManagementScope scope = new ManagementScope(StorageScope);
                string letter = drive.Name.Substring(0, 1);
                foreach (ManagementBaseObject partition in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT DiskNumber FROM MSFT_Partition WHERE DriveLetter = '" + letter + "'")).Get())
                {
                    string query = "SELECT MediaType FROM MSFT_PhysicalDisk WHERE DeviceId = '" + partition["DiskNumber"] + "'";
                    foreach (ManagementBaseObject disk in new ManagementObjectSearcher(scope, new ObjectQuery(query)).Get())
                    {
                        ushort mediaType = Convert.ToUInt16(disk["MediaType"]);
                        if (mediaType == MediaTypeSsd) return Hdd.HddDeterminedType.SSD;
                        if (mediaType == MediaTypeHdd) return Hdd.HddDeterminedType.NON_SSD;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Disk type of " + drive.Name + " could not be read: " + e.Message);
            }
            return Hdd.HddDeterminedType.UNSURE;
        }
    }
}
