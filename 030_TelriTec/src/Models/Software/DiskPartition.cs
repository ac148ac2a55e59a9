/*
 * Plain holder for one partition's size, identifier, name and starting offset, all stored exactly
 * as assigned. Strings may be null, and the numbers read zero until set. Sequential layout fixes
 * field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class DiskPartition
    {
        private ulong _size;
        /// <summary>
        /// Unique identifier for the partition on the drive
        /// </summary>
        private string _deviceId;
        private string _name;
        /// <summary>
        /// No check relates the offset to Size or to any drive's size.
        /// </summary>
        private ulong _startingOffset;

        public ulong Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ulong StartingOffset
        {
            get { return _startingOffset; }
            set { _startingOffset = value; }
        }
    }
}
