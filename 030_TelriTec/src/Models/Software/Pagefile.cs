/*
 * Holds one paging file's caption with its allocated base size and current usage. The caption
 * turns null into an empty string, and both numbers are stored as given. Its fields are a subset
 * of VirtualMemory's. Sequential layout fixes field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class Pagefile
    {
        private string _caption;
        private uint _allocatedBaseSize;
        private uint _currentUsage;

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
    }
}
