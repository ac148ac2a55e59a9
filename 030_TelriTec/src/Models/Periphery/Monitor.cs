/*
 * Adds horizontal and vertical pixels per inch to the caption and manufacturer inherited from
 * Periphery. Every value is stored unchanged, and the class uses sequential layout for
 * marshalling.
 */
using TelriTec.Models.Interfaces;
using System.Management;
using System.Runtime.InteropServices;

namespace TelriTec.Models.Periphery
{
    [StructLayout(LayoutKind.Sequential)]
    public class Monitor : Periphery
    {
        private uint _pixelsPerXInch;
        private uint _pixelsPerYInch;

        public uint PixelsPerXInch
        {
            get { return _pixelsPerXInch; }
            set { _pixelsPerXInch = value; }
        }

        public uint PixelsPerYInch
        {
            get { return _pixelsPerYInch; }
            set { _pixelsPerYInch = value; }
        }
    }
}
