using System.Security.AccessControl;
using Microsoft.Win32;

namespace ZenvaViaWrapper
{
    /// <summary>
    /// Chooses which registry view to use: default, 64-bit or 32-bit.
    /// </summary>
    public enum ZenvaViaView
    {
        Default = 0,
        Registry64 = 0x0100,
        Registry32 = 0x0200,
    };
}
