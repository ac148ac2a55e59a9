using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ToolbarTerminator.Scanner
{
    public static class ShortcutScanner
    {
        /// <summary>
        /// The names of the browser shortcuts that are looked at.
        /// </summary>
        public static List<string> IncludeLnkNames { get; } = new List<string> { "Google Chrome.lnk", "Chrome.lnk" };

        /// <summary>
        /// The folders that hold the user's browser shortcuts: desktops, start menus, quick launch and taskbar.
        /// </summary>
        public static DirectoryInfo[] FolderToScan
        {
            get
            {
                string quickLaunch = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Internet Explorer", "Quick Launch");
                return new[]
                    {
                        Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                        Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                        Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),
                        quickLaunch,
                        Path.Combine(quickLaunch, "User Pinned", "TaskBar")
                    }
                    .Where(p => !string.IsNullOrEmpty(p)).Select(p => new DirectoryInfo(p)).ToArray();
            }
        }
    }
}
