// Stand-in for the admin service's commands: the shortcut sanitizer, done in this process.
using System.IO;
using IWshRuntimeLibrary;

namespace AbAdminService.AdminCommands
{
    public abstract class AdminCommand
    {
        public abstract void Execute();
    }

    /// <summary>
    /// Removes the command-line arguments from a shortcut, so that it starts its program plainly.
    /// </summary>
    public class SanitizeShortcut : AdminCommand
    {
        private readonly FileInfo _shortcut;

        public SanitizeShortcut(FileInfo shortcut)
        {
            _shortcut = shortcut;
        }

        public override void Execute()
        {
            var shortcut = (IWshShortcut)new WshShell().CreateShortcut(_shortcut.FullName);
            shortcut.Arguments = string.Empty;
            shortcut.Save();
        }
    }
}
