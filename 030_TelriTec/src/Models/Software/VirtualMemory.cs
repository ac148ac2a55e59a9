/*
 * Holds paging settings and usage: caption, allocated base size, current and peak usage, initial
 * and maximum size, and whether the paging file is managed automatically. Only the caption turns
 * null into an empty string. The numbers and the flag are stored as given, with no check that
 * usage stays within the allocated or maximum size. Sequential layout fixes field order for
 * marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class VirtualMemory
    {
        private string _caption;
        private uint _allocatedBaseSize;
        private uint _currentUsage;
        private bool _automaticManagedPagefile;
        private uint _peakUsage;
        private uint _initialSize;
        private uint _maximumSize;

        public string Caption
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
                }
            }
        }

        public uint AllocatedBaseSize
        {
            get { return _allocatedBaseSize; }
            set { _allocatedBaseSize = value; }
        }

        public uint CurrentUsage
        {
            get { return _currentUsage; }
            set { _currentUsage = value; }
        }
        /// <summary>
        /// Reads false until assigned, so an unset object reports the paging file as not
        /// automatically managed.
        /// </summary>
        public bool AutomaticManagedPagefile
        {
            get { return _automaticManagedPagefile; }
            set { _automaticManagedPagefile = value; }
        }
        public uint PeakUsage
        {
            get { return _peakUsage; }
            set { _peakUsage = value; }
        }
        public uint InitialSize
        {
            get { return _initialSize; }
            set { _initialSize = value; }
        }
        public uint MaximumSize
        {
            get { return _maximumSize; }
            set { _maximumSize = value; }
        }
    }
}
