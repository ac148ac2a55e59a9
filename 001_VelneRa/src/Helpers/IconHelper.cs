/*
 * Turns the icon of a file on disk into a WPF ImageSource using the Windows shell icon lookups,
 * and returns null when the file does not exist.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Diagnostics;

namespace VelneRa.Helpers
{
    public class IconHelper
    {
        /// <summary>
        /// Gets the icon image from Windows API. 
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static ImageSource GetIconImage(string path)
        {
            ImageSource retValue = null;

            if (System.IO.File.Exists(path))
            {
                Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path);

                if (icon == null)
                {
                    int index = 0;
                    // When the associated-icon lookup gives null, the first icon (index 0) in the
                    // file is extracted through shell32 as a native handle.
                    IntPtr pExe = IconHelper.ExtractIcon(Process.GetCurrentProcess().Handle, path, index);

                    // The Icon is cloned before DestroyIcon releases the raw handle from
                    // ExtractIcon, and the clone is what is used for the bitmap below.
                    System.Drawing.Icon icoAlt = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(pExe).Clone();
                    IconHelper.DestroyIcon(pExe);

                    icon = icoAlt;
                }

                retValue =
                   Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                                                       Int32Rect.Empty,
                                                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                // The bitmap source is built from the icon's handle first, so the Icon is disposed
                // only after that conversion.
                icon.Dispose();
            }

            return retValue;

        }

        [DllImport("shell32.dll")]
        private static extern IntPtr ExtractIcon(
            IntPtr hInst, // handle to application instance
            string lpszExeFileName,  // file name
            int nIconIndex // index of icon
            );

        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(
            IntPtr hIcon // handle to icon
            );
    }
}
