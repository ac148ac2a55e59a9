/*
 * Holds one codec file's caption, description, path parts, manufacturer, version, size, group and
 * two dates. Most setters store values unchanged. InstallDate and LastUpdate instead pass the raw
 * value through Helper.InfoHelper.convertWMIDateTimeFormat at assignment, so their getters return
 * the converted text and the raw value is not kept. Sequential layout fixes field order for
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class Codec
    {
        private string _caption;
        private string _description;
        private string _filePath;
        private string _fileName;
        private string _fileExtension;
        private string _manufacturer;
        private string _version;
        private string _installDate;
        private string _lastUpdate;
        /// <summary>
        /// Stored as given; no unit conversion happens here.
        /// </summary>
        private ulong _size;
        private string _codecGroup;
        
        public Codec()
        {
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string FileExtension
        {
            get { return _fileExtension; }
            set { _fileExtension = value; }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string InstallDate
        {
            get { return _installDate; }
            // Conversion runs once per assignment rather than on each read, and whatever the
            // helper returns is what readers see; LastUpdate uses the same helper.
            set { _installDate = Helper.InfoHelper.convertWMIDateTimeFormat(value); }
        }

        public string LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = Helper.InfoHelper.convertWMIDateTimeFormat(value); }
        }

        public ulong Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public string CodecGroup
        {
            get { return _codecGroup; }
            set { _codecGroup = value; }
        }
    }
}
