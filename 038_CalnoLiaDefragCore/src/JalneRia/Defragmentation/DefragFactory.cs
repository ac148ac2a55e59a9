/*
 * Finds the machine's fixed and removable drives and keeps one DriveObject per drive in
 * driveObjects, keyed by a small integer. FetchVolumes adds drives not yet present, matched by
 * DriveInfo.Name, and never removes any, so keys stay stable between calls. The lookup methods
 * read that same dictionary and return null, or an empty identification, when nothing matches.
 */
namespace JalneRia.Defragmentation
{
    using System.Collections.Generic;
    using System.IO;
    using System;
    using AbLog;
    using CalnoLia.DefragCore;

    public class DefragFactory
    {
        private static readonly object fetchlock = new object();

        /// <summary>
        /// Exact, case-sensitive match on driveLetter, which FetchVolumes stores as DriveInfo.Name
        /// minus its trailing backslash, e.g. "C:".
        /// </summary>
        public DriveObject getVolumeByName(string name)
        {
            foreach (DriveObject obj in driveObjects.Values)
            {
                if (obj.driveLetter.Equals(name))
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// A missing key yields null instead of an exception.
        /// </summary>
        public DriveObject getVolumeByIndex(int index)
        {
            try
            {
                return driveObjects[index];
            }
            catch (ArgumentOutOfRangeException ae)
            {
                Log.Instance.Error(string.Format("Error:", ae));
                return null;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// An unknown index gives a default VolumeInfoForIdentification rather than null.
        /// </summary>
        public VolumeInfoForIdentification getVolumeInfoByIndex(int index)
        {
            DriveObject obj = getVolumeByIndex(index);
            if (obj == null)
            {
                return new VolumeInfoForIdentification();
            }
            return new VolumeInfoForIdentification(obj.driveLetter, obj.totalSize, obj.filesystem);
        }

        /// <summary>
        /// Probes the drive by reading its format, its size and the names in its root folder. Any
        /// exception, such as from a drive that is not ready, marks it unusable.
        /// </summary>
        public static bool IsDriveOK(DriveInfo di)
        {
            try
            {
                string driveFormat = di.DriveFormat;
                long totalSize = di.TotalSize;
                DirectoryInfo rootDirectory = di.RootDirectory;
                foreach (DirectoryInfo info2 in rootDirectory.GetDirectories())
                {
                    string name = info2.Name;
                }
                foreach (FileInfo info3 in rootDirectory.GetFiles())
                {
                    string fileName = info3.Name;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public and returned by FetchVolumes itself, so callers see and can change the live
        /// collection.
        /// </summary>
        public Dictionary<int, DriveObject> driveObjects = new Dictionary<int, DriveObject>();

        public Dictionary<int, DriveObject> FetchVolumes()
        {
            // The static lock serializes FetchVolumes across every instance, though each instance
            // has its own dictionary.
            lock (fetchlock)
            {
                try
                {
                    // num restarts at 0 on each call and skips taken keys, so with keys 0 and 1
                    // present the next new drive gets 2.
                    int num = 0;
                    foreach (string str in System.Environment.GetLogicalDrives())
                    {
                        try
                        {
                            DriveInfo info = new DriveInfo(str);
                            if (((info.DriveType == DriveType.Removable) || (info.DriveType == DriveType.Fixed)) && IsDriveOK(info))
                            {
                                Log.Instance.Debug("Drive initialized " + info.Name);
                                string driveLetter = info.Name.Substring(0, info.Name.Length - 1);
                                bool flag = false;
                                if (driveObjects.Count > 0)
                                {
                                    foreach (DriveObject @object in driveObjects.Values)
                                    {
                                        if (@object.di.Name.Equals(info.Name))
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                                if (!flag)
                                {
                                    while (driveObjects.ContainsKey(num))
                                    {
                                        num++;
                                    }
                                    DriveObject obj2 = new DriveObject(num, driveLetter, info.DriveFormat, info.TotalSize, info.AvailableFreeSpace, info.VolumeLabel, false)
                                    {
                                        di = info
                                    };
                                    new VolumeInfoForIdentification(driveLetter, info.TotalSize, info.DriveFormat);
                                    driveObjects.Add(num, obj2);
                                    Log.Instance.Debug("Drive Added " + num);
                                    num++;
                                }
                            }
                        }
                        catch
                        {
                            // A failure on one drive is logged and the loop moves on; the outer
                            // catch swallows anything else, and the dictionary is still returned.
                            Log.Instance.Debug("Testlog: One drive could not be initialized");
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                return driveObjects;
            }
        }
    }
}
