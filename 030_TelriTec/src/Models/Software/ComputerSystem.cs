/*
 * Plain holder for the machine's manufacturer, model, system type, user name and name. Unlike
 * OpSystem, these setters do no null substitution, so any string is null if null was assigned or
 * nothing was set. Sequential layout fixes field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class ComputerSystem
    {
        private string _manufacturer;
        private string _model;
        private string _systemType;
        private string _username;
        private string _name;

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string SystemType
        {
            get { return _systemType; }
            set { _systemType = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
