/*
 * Lists the drives that are fixed or removable, ready and formatted as NTFS, logging each accepted
 * drive and each rejected one.
 */
using AbLog.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace FusionLogic.Helper
{
    public class NtfsDriveHelper
    {
        public static List<DriveInfo> getNtfsDrives(IAbLog log)
        {
            List<DriveInfo> result = new List<DriveInfo>();

            //Get all drives for default configuration
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            log.Info("Total Drives: " + allDrives.Length);
            for (int i = 0; i < allDrives.Length; i++)
            {
                try
                {
                    // IsReady is tested before DriveFormat, and the && short-circuit means
                    // DriveFormat is never read on a drive that is not ready.
                    if ((allDrives[i].DriveType == DriveType.Fixed || allDrives[i].DriveType == DriveType.Removable)
                        && allDrives[i].IsReady == true && allDrives[i].DriveFormat == "NTFS")
                    {
                        result.Add(allDrives[i]);
                        log.Info("Add " + allDrives[i].Name);
                    }
                    else
                    {
                        log.Error("Not able to add Drive " + allDrives[i].ToString());
                    }
                }
                catch (IOException ex)
                {
                    // An IOException while querying a drive skips only that drive; other exception
                    // types are not caught here.
                    log.Error("Exception while trying to add Drive " + allDrives[i].Name + " - " + ex.Message);
                }
            }
            return result;
        }
    }
}
