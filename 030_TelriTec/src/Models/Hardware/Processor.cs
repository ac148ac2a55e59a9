/*
 * Holds one processor's details for display. String setters store null as an empty string, and
 * Architecture turns a numeric architecture code given as text into a localized name from the WPF
 * application resources. The cache, core, logical processor and clock values are stored exactly as
 * given, with no unit conversion.
 */
using System;

namespace TelriTec.Models.Hardware
{
    public class Processor
    {
        private string _caption;
        private string _name;
        private string _architecture;
        private string _manufacturer;
        private uint _l2CacheSize;
        private uint l3CacheSize;
        private uint _numberOfCores;
        private uint _numberOfLogicalProcessors;
        private uint _maxClockSpeed;

        public String Caption
        {
            get { return _caption; }
            set
            {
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

        public String Architecture
        {
            get { return _architecture; }
            set
            {
                if (value != null)
                {

                    // Unlike the chemistry and onboard tables, this one is indexed from code 0;
                    // codes 4, 7 and 8 use the Empty resource key, so those slots show the same
                    // text.
                    String[] architecture = { System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.x86").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.MIPS").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.Alpha").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.PowerPC").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.Empty").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.ARM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.ia64").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.Empty").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.Empty").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Processor.Architecture.x64").ToString()
                    };
                    // Codes below 10 index the table directly, so "9" gives the x64 text and "5"
                    // gives ARM; any larger code falls back to index 4, the Empty entry.
                    // Non-numeric or out-of-range text makes UInt16.Parse throw, and the field
                    // keeps its old value.
                    _architecture = (UInt16.Parse(value) < architecture.Length) ? architecture[UInt16.Parse(value)] : architecture[4];
                }
                else
                {
                    // Null clears the name to an empty string instead of choosing the fallback
                    // entry.
                    _architecture = "";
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
        /// Stored unchanged; the unit is whatever the caller supplies.
        /// </summary>
        public uint L2CacheSize
        {
            get { return _l2CacheSize; }
            set
            {
                _l2CacheSize = value;
            }
        }

        public uint L3CacheSize
        {
            get { return l3CacheSize; }
            set
            {
                l3CacheSize = value;
            }
        }

        /// <summary>
        /// NumberOfCores and NumberOfLogicalProcessors are set independently; nothing here ties one
        /// to the other.
        /// </summary>
        public uint NumberOfCores
        {
            get { return _numberOfCores; }
            set
            {
                _numberOfCores = value;
            }
        }

        public uint NumberOfLogicalProcessors
        {
            get { return _numberOfLogicalProcessors; }
            set
            {
                _numberOfLogicalProcessors = value;
            }
        }

        public uint MaxClockSpeed
        {
            get { return _maxClockSpeed; }
            set
            {
                _maxClockSpeed = value;
            }
        }
    }
}
