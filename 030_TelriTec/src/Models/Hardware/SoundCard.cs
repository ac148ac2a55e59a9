/*
 * Holds a sound device's name, manufacturer and status text. Each setter stores null as an empty
 * string, so a property that has been set never reads back as null.
 */
using System;

namespace TelriTec.Models.Hardware
{
    public class SoundCard
    {
        private string _name;
        private string _manufacturer;
        private string _status;

        public String Name
        {
            get { return _name; }
            set
            {
                if (value != null)
                {
                    _name = value;
                }
                else
                {
                    _name = "";
                };
            }
        }

        public String Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                if (value != null)
                {
                    _manufacturer = value;
                }
                else
                {
                    _manufacturer = "";
                };
            }
        }

        public String Status
        {
            get { return _status; }
            // Follows the same null rule as Name and Manufacturer; any non-null status text is
            // kept as it is.
            set { if (value != null)
                {
                    _status = value;
                }
                    else
                {_status = "";
                } ;
            }
        }
    }
}
