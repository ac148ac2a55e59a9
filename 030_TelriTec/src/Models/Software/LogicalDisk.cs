/*
 * Describes one logical disk and turns raw values into display-ready ones as they are assigned.
 * Setting Caption also decides IsSystemDrive by comparing the caption's first character with the
 * %SystemDrive% environment variable. DriveType turns a zero-based numeric code into a localized
 * label from the WPF application resources. Other strings store null as empty, and sizes are kept
 * as given. Sequential layout fixes field order for marshalling.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class LogicalDisk
    {
        private string _caption;
        private string _volumeName;
        private string _driveType;
        private string _fileSystem;
        private ulong _size;
        private ulong _freespace;
        private bool _isSystemDrive;
        private string _deviceId;

        public string Caption
        {
            get { return _caption; }
            set { 
                if(value != null)
                {
                    // compare drive with current drive through env variable
                    string systemDrive = Environment.ExpandEnvironmentVariables("%SystemDrive%");
                    // Needs a caption of at least one character, since Substring throws on an
                    // empty string. Only the drive letter is compared, so C: and C:\ give the same
                    // result.
                    string drive = value.Substring(0, 1);
                    
                    // The match is case-sensitive: with %SystemDrive% set to C:, a caption C: sets
                    // the flag but c: does not. This setter only raises the flag and never clears
                    // it, so reassigning a non-system caption leaves an earlier true in place.
                    if (systemDrive.StartsWith(drive))
                        IsSystemDrive = true;
                    
                    _caption = value;
                }
                else
                {
                    _caption = "";
                }
            }
        }

        /// <summary>
        /// The volume name of the disk, if one exists.
        /// </summary>
        public string VolumeName
        {
            get { return _volumeName; }
            set {
                if (value != null)
                {
                    _volumeName = value;
                }
                else
                {
                    _volumeName = "";
                }
            }
        }

        /// <summary>
        /// Data type supported by the device driver
        /// </summary>
        public string DriveType
        {
            get { return _driveType; }
            set { 
                if(value != null)
                {
                    // @unknown, @norootdir, @removeable, @local, @network, @cd, @ram
                    string[] types = { Application.Current.FindResource("TelriTec.Drive.Type.Unknown") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.NoRootDir") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.RemovableDisk") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.LocalDisk") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.NetDrive") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.CompactDisc") as string,
                        Application.Current.FindResource("TelriTec.Drive.Type.RAMDisk") as string};

                    // Unlike the other coded properties, the code is a zero-based index, so valid
                    // input is "0" to "6"; "3" selects index 3, the LocalDisk label. uint.Parse
                    // throws on text that is negative or not a number.
                    _driveType = types[uint.Parse(value)];
                }
                else
                {
                    _driveType = "";
                }
            }
        }

        /// <summary>
        /// File system on the logical disk.
        /// </summary>
        public string FileSystem
        {
            get { return _fileSystem; }
            set { 
                if(value != null)
                {
                    _fileSystem = value;
                }
                else
                {
                    _fileSystem = "";
                }
            }
        }

        /// <summary>
        /// Size of the logical disk in bytes.
        /// </summary>
        public ulong Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Free space on logical disk in bytes.
        /// </summary>
        public ulong FreeSpace
        {
            get { return _freespace; }
            set { _freespace = value; }
        }

        public bool IsSystemDrive
        {
            get { return _isSystemDrive; }
            set { _isSystemDrive = value; }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
    }
}
