using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using S = Shredder.Shredder;

namespace Shredder.Tests
{
    public class ShredderTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ShredderTests_" + Guid.NewGuid().ToString("N"));

        public ShredderTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string NewFile(string name, int size)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, Enumerable.Repeat((byte)'x', size).ToArray());
            return path;
        }

        [Fact]
        public void Delete_Blocking_OverwritesWithTheChosenMethodAndDeletesEveryQueuedFile()
        {
            string a = NewFile("a.txt", 5000), b = NewFile("b.txt", 10);
            // A second name of the same file keeps its last written bytes readable after the delete.
            string link = Path.Combine(_dir, "link");
            Process.Start("ln", "\"" + a + "\" \"" + link + "\"").WaitForExit();
            var reported = new List<string>();
            S.ShredderFileEventDelegate onDeleted = reported.Add;
            S.FileDeleted += onDeleted;
            try
            {
                S.ClearList();
                S.Files = new List<string> { a, b };
                S.SetMethod(S.DeleteMethods.VSITR, 0, 1, 1);
                S.Delete(true);
            }
            finally
            {
                S.FileDeleted -= onDeleted;
            }

            Assert.False(File.Exists(a));
            Assert.False(File.Exists(b));
            Assert.Equal(new[] { a, b }, S.FilesDeleted);
            Assert.Equal(new[] { a, b }, reported);
            Assert.Equal(100, S.ShredderProgress);
            Assert.All(File.ReadAllBytes(link), value => Assert.Equal(0xAA, value));
        }

        [Fact]
        public void StartShredder_NotBlocking_ReportsThroughTheCallbacksAndStopsOnAbort()
        {
            var files = Enumerable.Range(0, 40).Select(i => NewFile(i + ".bin", 1 << 20)).ToList();
            var deleted = new List<string>();
            var progress = new List<int>();
            var firstFileDone = new ManualResetEventSlim();
            S.ClearList();
            S.Files = files;
            S.SetMethod(S.DeleteMethods.PETER_GUTMANN, 0, 1, 1);

            bool started = S.StartShredder(path => { lock (deleted) deleted.Add(path); firstFileDone.Set(); return true; },
                value => { lock (progress) progress.Add(value); return value >= 0; });
            Assert.True(started);
            Assert.True(firstFileDone.Wait(30000));
            S.Abort();
            int deletedAtAbort = deleted.Count;
            Thread.Sleep(300);

            Assert.Equal(deletedAtAbort, deleted.Count);
            Assert.InRange(deletedAtAbort, 1, files.Count - 1);
            Assert.Equal(files.Take(deletedAtAbort), deleted);
            Assert.Equal(files.Count - deletedAtAbort, files.Count(File.Exists));
            Assert.Equal(-1, progress.Last());
        }
    }
}
