/*
 * Plain holder for one optical drive's caption, drive, manufacturer, loaded-media flag, media type
 * and volume name. Its setters store values unchanged, so null strings stay null. Sequential
 * layout keeps the field order fixed for marshalling.
 */
using TelriTec.Models.Interfaces;
using System.Management;
using System.Runtime.InteropServices;

namespace TelriTec.Models.Hardware
{
    [StructLayout(LayoutKind.Sequential)]
    public class CDROM
    {
        private string _caption;
        private string _drive;
        private string _manufacturer;
        private bool _isMediaLoaded;
        private string _mediaType;
        private string _volumeName;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Drive
        {
            get { return _drive; }
            set { _drive = value; }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// Reads false until assigned; nothing in this class queries the drive itself.
        /// </summary>
        public bool IsMediaLoaded
        {
            get { return _isMediaLoaded; }
            set { _isMediaLoaded = value; }
        }

        public string MediaType
        {
            get { return _mediaType; }
            set { _mediaType = value; }
        }

        public string VolumeName
        {
            get { return _volumeName; }
            set { _volumeName = value; }
        }
    }
}
