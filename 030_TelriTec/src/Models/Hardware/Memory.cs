/*
 * Holds one memory module's details for display. Each string setter turns null into an empty
 * string, so a property reads null only before it is first set. MemoryType does more: it takes the
 * numeric type code as text and stores the localized name looked up in the WPF application
 * resources, so its getter returns that name, not the code. Size and the two speed values are
 * stored exactly as given, with no unit conversion.
 */
using TelriTec.Helper;
using System;

namespace TelriTec.Models.Hardware
{
    public class Memory
    {
        private string _caption;
        private string _tag;
        private string _manufacturer;
        /// <summary>
        /// Holds the resolved display name written by the MemoryType setter, never the raw code.
        /// </summary>
        private string _memoryType;
        private string _deviceLocator;
        private ulong _size;
        private uint _clockSpeed;
        private uint _speed;

        public String Caption
        {
            get { return _caption; }
            set
            {
                // The null check keeps the getter from returning null once the property is set;
                // Tag, Manufacturer and DeviceLocator repeat this rule.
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

        public String Tag
        {
            get { return _tag; }
            set
            {
                if (value != null)
                {
                    _tag = value;
                }
                else
                {
                    _tag = "";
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

        public String MemoryType
        {
            get { return _memoryType; }
            set
            {
                // The raw value is a numeric type code as text. It is parsed and used as a
                // zero-based index into the table below, so the entry order must match the codes:
                // "0" gives Unknown, "24" gives DDR3 and "25" gives FBD2.
                if (value != null)
                {
                    // Index 23 reuses the Unknown resource, so codes 0 and 23 show the same text;
                    // the table has 26 entries, which cover codes 0 to 25.
                    String[] memoryTypes = {System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.Unknown").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.Other").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.DDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.SyncDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.CacheDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.EDO").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.EDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.VRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.SRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.RAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.ROM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.Flash").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.EEPROM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.FEPROM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.EPROM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.CRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.3DRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.SDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.SGRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.RDRAM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.DDR").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.DDR2").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.DDR2FBDIMM").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.Unknown").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.DDR3").ToString(),
                    System.Windows.Application.Current.FindResource("TelriTec.Memory.Types.FBD2").ToString() };
                    // UInt16.Parse throws FormatException for non-numeric text and
                    // OverflowException outside 0 to 65535, and codes above 25 throw
                    // IndexOutOfRangeException; none of these are caught here, so _memoryType
                    // keeps its previous value.
                    _memoryType = memoryTypes[UInt16.Parse(value)];
                }
                else
                {
                    // A null code clears the name to an empty string rather than mapping it to
                    // Unknown.
                    _memoryType = "";
                };
            }
        }

        public String DeviceLocator
        {
            get { return _deviceLocator; }
            set
            {
                if (value != null)
                {
                    _deviceLocator = value;
                }
                else
                {
                    _deviceLocator = "";
                };
            }
        }

        /// <summary>
        /// Stored unchanged; any unit conversion is left to the caller.
        /// </summary>
        public ulong Size
        {
            get { return _size; }
            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// ClockSpeed and Speed are separate raw values that are set independently; neither is
        /// derived from the other here.
        /// </summary>
        public uint ClockSpeed
        {
            get { return _clockSpeed; }
            set
            {
                _clockSpeed = value;
            }
        }

        public uint Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
            }
        }
    }
}
