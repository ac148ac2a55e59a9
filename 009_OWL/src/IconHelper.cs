/*
 * Declares P/Invoke bindings to the shell32 icon extraction and user32 icon destruction functions.
 */
using System.Runtime.InteropServices;

namespace OWL;

public class IconHelper
{
    [DllImport("shell32.dll")]
    private static extern nint ExtractIcon(nint hInst, string lpszExeFileName, int nIconIndex);

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(nint hIcon);
}
