/*
 * Holds one physical disk's geometry, size, identity and SMART attribute list as filled in by its
 * callers. The descriptive strings turn null into an empty string, while DeviceId and PNPDeviceID
 * store whatever they are given, including null. Geometry and size fields are stored as given with
 * no cross-check, so Size need not equal TotalSectors times BytesPerSector. The SMART list is held
 * by reference and is null until set. Sequential layout fixes field order for marshalling.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TelriTec.Models.Hardware
{
    [StructLayout(LayoutKind.Sequential)]
    public class DiskDrive
    {
        private string _caption;
        private uint _bytesPerSector;
        private uint _tracksPerCylinder;
        private uint _sectorsPerTrack;
        private ulong _size;
        private string _description;
        private string _firmware;
        private string _interfaceType;
        private string _manufacturer;
        private uint _partitions;
        private ulong _totalCylinders;
        private uint _totalHeads;
        /// <summary>
        /// Total number of sectors on the phys. this.Caption
        /// </summary>
        private ulong _totalSectors;
        /// <summary>
        /// Total number of data tracks on this.Caption.
        /// </summary>
        private ulong _totalTracks;
        /// <summary>
        /// Stored without null substitution, so an unset or null ID stays null, and code comparing
        /// IDs must allow for it.
        /// </summary>
        private string _deviceId;
        private string pnpDeviceId;

        /// <summary>
        /// Elements come from the SMART namespace. The property hands out this same list object, so
        /// changes made through the getter alter this drive's data.
        /// </summary>
        private List<SMART.SmartAttribute> smartAttributes;

        public string Caption
        {
            get { return _caption; }
            set
            {
                // Null becomes empty, so display and string operations on the caption need no null
                // check; Description, Firmware, InterfaceType and Manufacturer follow the same
                // rule.
                if (value != null)
                {
                    _caption = value;
                }
                else
                {
                    _caption = "";
                }
            }
        }

        public uint BytesPerSector
        {
            get { return _bytesPerSector; }
            set { _bytesPerSector = value; }
        }

        public uint TracksPerCylinder
        {
            get { return _tracksPerCylinder; }
            set { _tracksPerCylinder = value; }
        }

        public uint SectorsPerTrack
        {
            get { return _sectorsPerTrack; }
            set { _sectorsPerTrack = value; }
        }

        public ulong Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value != null)
                {
                    _description = value;
                }
                else
                {
                    _description = "";
                }
            }
        }

        public string Firmware
        {
            get { return _firmware; }
            set
            {
                if (value != null)
                {
                    _firmware = value;
                }
                else
                {
                    _firmware = "";
                }
            }
        }

        public string InterfaceType
        {
            get { return _interfaceType; }
            set
            {
                if (value != null)
                {
                    _interfaceType = value;
                }
                else
                {
                    _interfaceType = "";
                }
            }
        }

        public string Manufacturer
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
                }
            }
        }

        /// <summary>
        /// Stored as supplied; nothing here ties this count to any list of partition objects.
        /// </summary>
        public uint Partitions
        {
            get { return _partitions; }
            set { _partitions = value; }
        }

        public ulong TotalCylinders
        {
            get { return _totalCylinders; }
            set { _totalCylinders = value; }
        }

        public uint TotalHeads
        {
            get { return _totalHeads; }
            set { _totalHeads = value; }
        }

        public ulong TotalSectors
        {
            get { return _totalSectors; }
            set { _totalSectors = value; }
        }

        public ulong TotalTracks
        {
            get { return _totalTracks; }
            set { _totalTracks = value; }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        public string PNPDeviceID
        {
            get { return pnpDeviceId;  }
            set { pnpDeviceId = value; }
        }

        /// <summary>
        /// Assigning null clears the list reference, and assigning a list shares it with the caller
        /// rather than copying it.
        /// </summary>
        public List<TelriTec.Models.Hardware.SMART.SmartAttribute> SmartAttributes
        {
            get { return smartAttributes; }
            set { smartAttributes = value; }
        }
    }
}
