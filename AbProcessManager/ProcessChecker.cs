using System.Collections.Generic;
using System.Diagnostics;

namespace AbProcessManager
{
    public enum KnownProcess
    {
        Outlook,
        /// <summary>Outlook Express and its successor Windows Mail.</summary>
        OutlookExpress
    }

    /// <summary>
    /// Finds, closes and kills the running processes of a known program by their process names.
    /// </summary>
    public static class ProcessChecker
    {
        private static readonly Dictionary<KnownProcess, string[]> ProcessNames = new Dictionary<KnownProcess, string[]>
        {
            { KnownProcess.Outlook, new[] { "OUTLOOK" } },
            { KnownProcess.OutlookExpress, new[] { "msimn", "WinMail" } }
        };

        public static bool IsActive(KnownProcess process)
        {
            return GetProcesses(process).Count > 0;
        }

        /// <summary>Asks each process to end by closing its main window.</summary>
        public static void ExitProcess(KnownProcess process)
        {
            foreach (Process running in GetProcesses(process))
                running.CloseMainWindow();
        }

        public static void KillProcess(KnownProcess process)
        {
            foreach (Process running in GetProcesses(process))
                running.Kill();
        }

        private static List<Process> GetProcesses(KnownProcess process)
        {
            var result = new List<Process>();
            foreach (string name in ProcessNames[process])
                result.AddRange(Process.GetProcessesByName(name));
            return result;
        }
    }
}
