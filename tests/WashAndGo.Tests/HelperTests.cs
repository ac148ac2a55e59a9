using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace WashAndGo.Tests
{
    public class HelperTests
    {
        [Fact]
        public void LogCompress_ZipsTheRolledLogsAndShiftsTheOldArchives()
        {
            string program = "WashAndGoTests" + Guid.NewGuid().ToString("N");
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obrotia", program);
            string dir = Path.Combine(root, "log");
            Directory.CreateDirectory(dir);
            try
            {
                string log = Path.Combine(dir, program + ".log");
                File.WriteAllText(log + ".1", "first");
                File.WriteAllText(log + ".2", "second");
                File.WriteAllText(log + ".1.gz", "old");

                LogCompress.CompressAndCleanup(3, program);

                Assert.False(File.Exists(log + ".1") || File.Exists(log + ".2"));
                Assert.Equal("old", File.ReadAllText(log + ".3.gz"));
                using (var zip = new GZipStream(File.OpenRead(log + ".2.gz"), CompressionMode.Decompress))
                using (var reader = new StreamReader(zip))
                    Assert.Equal("second", reader.ReadToEnd());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CheckProcesses_FindsARunningProgramByNameAndEndsIt()
        {
            string name = "wg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string program = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", program);
            try
            {
                Process process = Process.Start(program, "30");
                // As the main window shares one process list between its checks. (Mono reads a name only when asked:
                // a process of the whole list that ends meanwhile would throw there.)
                var check = new CheckProcesses(name.ToUpper(), new[] { Process.GetCurrentProcess(), process });
                Assert.True(check.IsRunning);
                check.Kill();
                Assert.True(process.WaitForExit(5000));
            }
            finally
            {
                File.Delete(program);
            }
        }
    }
}
