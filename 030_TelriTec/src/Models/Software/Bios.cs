using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    /// <summary>
    /// Sequential layout only fixes field order for interop; the getters and setters below are the
    /// public surface.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class Bios
    {
        private string _manufacturer;
        /// <summary>
        /// Representation of the language of this BIOS according to Unicode
        /// </summary>
        private string _currentLanguage;
        private string _smBIOSVersion;
        /// <summary>
        /// Creationdate of this version of BIOS - Format: YYYYMMDDHHmmSS.mmmmmmsUTC
        /// </summary>
        private string _releaseDate;

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string CurrentLanguage
        {
            get { return _currentLanguage; }
            set { _currentLanguage = value; }
        }

        public string SMBIOSVersion
        {
            get { return _smBIOSVersion; }
            set { _smBIOSVersion = value; }
        }

        /// <summary>
        /// The raw WMI datetime string is kept as set and converted on every read, unlike Codec,
        /// which converts when the value is set.
        /// </summary>
        public string ReleaseDate
        {
            get {
                return Helper.InfoHelper.convertWMIDateTimeFormat(_releaseDate); }
            set { _releaseDate = value; }
        }
    }
}
