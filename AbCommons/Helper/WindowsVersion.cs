namespace AbCommons.Helper
{
    /// <summary>
    /// The Windows versions the libraries tell apart. The libraries name some of them differently; those names
    /// stand for the same value.
    /// </summary>
    public enum WindowsVersion
    {
        Unknown = 0,
        Vista = 6,
        Version6 = Vista,
        Win7 = 7,
        W7 = Win7,
        Windows7 = Win7,
        Version7 = Win7,
        Win8 = 8,
        W8 = Win8,
        Windows8 = Win8,
        Version8 = Win8,
        Win8_1 = 81,
        Win10 = 100,
        Win10_1809 = 101,
        Win10_1909 = 102,
        Win11 = 110
    }
}
