using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Patterns;

namespace ChuckCore.Perform.StateFactories
{
    /// <summary>
    /// Finds the drives of this machine that a disk pattern names: by letter, the system drive, or
    /// all ready drives; a drive named twice gives one state.
    /// </summary>
    internal class DiskStateFactory : StateFactory<CDiskPattern, DiskState>
    {
        public DiskStateFactory(CDiskPattern pattern) : base(pattern)
        {
        }

        internal override void ExecuteScanForPattern()
        {
            InvokeScanStarted();
            List<char> readyDrives = DriveInfo.GetDrives()
                .Where(drive => drive.Name.Length > 1 && drive.Name[1] == ':' && drive.IsReady)
                .Select(drive => char.ToUpperInvariant(drive.Name[0])).ToList();
            var letters = new List<char>();
            foreach (string diskName in Pattern.DiskNames)
            {
                DiskNameType type;
                if (!Enum.TryParse(diskName, true, out type))
                    type = DiskNameType.LETTER;
                if (type == DiskNameType.ALL_DISKS)
                    letters.AddRange(readyDrives);
                else if (type == DiskNameType.SYSTEM_DRIVE)
                    letters.AddRange(readyDrives.Where(letter => letter == char.ToUpperInvariant(SystemDriveLetter())));
                else if (diskName.Length > 0 && readyDrives.Contains(char.ToUpperInvariant(diskName[0])))
                    letters.Add(char.ToUpperInvariant(diskName[0]));
            }
            List<DeviceTypes> deviceTypes = Pattern.DeviceTypes.Select(deviceType => deviceType.Device).ToList();
            foreach (char letter in letters.Distinct())
                AddState(new DiskState(letter, deviceTypes, Pattern.Writable, Pattern));
            InvokeScanFinished();
        }

        private static char SystemDriveLetter()
        {
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            return windows.Length > 1 && windows[1] == ':' ? windows[0] : '\0';
        }
    }
}
