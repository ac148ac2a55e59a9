/*
 * Blocks the calling thread, checking every 500 ms, until this process's private memory drops to
 * the given byte count or below. KB, MB and GB are byte multipliers, with GB equal to 1073741824.
 */
using System.Diagnostics;
using System.Threading;


namespace Backup
{
    class MemoryWatcher
    {
        public static readonly int KB = 1024;
        public static readonly int MB = KB * 1024;
        public static readonly int GB = MB * 1024;

        public static void WaitFor(long ram)
        {
            while (check(ram))
                Thread.Sleep(500);
        }

        private static bool check(long ram)
        {
            bool result = true;
            using (Process p= Process.GetCurrentProcess())
            {
                if (p.PrivateMemorySize64 <= ram)
                    result = false;
            }
            return result;
        }
    }
}
