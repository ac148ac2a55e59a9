/*
 * Plain holder for one printer's caption, driver name, port name and the default and network
 * flags. Its setters store values unchanged, so strings may be null and both flags read false
 * until assigned. Sequential layout fixes field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Periphery
{
    [StructLayout(LayoutKind.Sequential)]
    public class Printer
    {
        private string _caption;
        private string _driverName;
        private bool _isDefault;
        private bool _isNetwork;
        private string _portName;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string DriverName
        {
            get { return _driverName; }
            set { _driverName = value; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        public bool IsNetwork
        {
            get { return _isNetwork; }
            set { _isNetwork = value; }
        }

        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }
    }
}
