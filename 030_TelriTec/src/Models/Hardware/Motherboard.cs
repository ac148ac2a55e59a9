/*
 * Holds the mainboard's descriptive text fields for display. All five properties share one rule: a
 * null assignment is stored as an empty string, so after a set the getter never returns null,
 * while an unset property still reads null. Values are otherwise stored as given, with no parsing
 * or lookup.
 */
using System;

namespace TelriTec.Models.Hardware
{
    public class Motherboard
    {
        private string _caption;
        private string _manufacturer;
        private string _serialnumber;
        private string _model;
        private string _version;

        public String Caption
        {
            get { return _caption; }
            set
            {
                // Any non-null value, including an empty or whitespace string, is kept as it is.
                if (value != null)
                {
                    _caption = value;
                }
                else
                {
                    _caption = "";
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

        /// <summary>
        /// The serial number is stored as text, so leading zeros and letters survive unchanged.
        /// </summary>
        public String Serialnumber
        {
            get { return _serialnumber; }
            set
            {
                if (value != null)
                {
                    _serialnumber = value;
                }
                else
                {
                    _serialnumber = "";
                };
            }
        }

        public String Model
        {
            get { return _model; }
            set
            {
                if (value != null)
                {
                    _model = value;
                }
                else
                {
                    _model = "";
                };
            }
        }


        public String Version
        {
            get { return _version; }
            set
            {
                if (value != null)
                {
                    _version = value;
                }
                else
                {
                    _version = "";
                };
            }
        }
    }
}
