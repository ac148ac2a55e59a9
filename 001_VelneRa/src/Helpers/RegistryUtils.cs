/*
 * Windows version and bitness enums; declaration order matters, since task scheduler code tests
 * Version > WinXP.
 */
using Microsoft.Win32;

namespace VelneRa.Helpers
{
    internal enum WindowsVersion
    {
        unknownVersion, Win98, WinME, Win2000, WinNT, WinServer2003, WinXP, WinVista, Win7, Win8, Win81
    }

    internal enum WindowsVersionBitness
    {
        x32bit, x64bit
    }
}
