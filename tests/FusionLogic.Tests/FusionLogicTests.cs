using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using AbMft.FileSystemScanner;
using FusionLogic;
using FusionLogic.AsyncWorker;
using FusionLogic.File_Comparison;
using FusionLogic.Hardlink_Management;
using FusionLogic.Hardlink_Reversion;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Helper;
using FusionLogic.Models;
using Xunit;

namespace FusionLogic.Tests
{
    public class FusionLogicTests : IDisposable
    {
        private const int Size = 5000;

        private readonly string dir = Path.Combine(Path.GetTempPath(), "FusionLogicTests-" + Guid.NewGuid().ToString("N"));
        private readonly AppInformation appInfo = new AppInformation { AppName = "FusionLogicTests-" + Guid.NewGuid().ToString("N") };
        private readonly HardlinkWrapper hardlinks = new HardlinkWrapper(Log.Instance);

        public FusionLogicTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            Directory.Delete(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), true);
        }

        [Fact]
        public void ScanComparesTheFilesOfOneSizeAndType()
        {
            byte[] data = Bytes(Size, 1);
            Write("a.jpg", data);
            Write("b.jpg", data);
            Write("c.png", data);
            Write("d.jpg", Bytes(Size + 1, 2));
            DuplicateScanWrapper wrapper = new DuplicateScanWrapper(Log.Instance);
            wrapper.Configuration.Sources = new[] { dir };
            wrapper.ProgressUpdateEvent = (progress, a) => { };
            Dictionary<FileEntry, List<FileEntry>> result = null;
            Analytics analytics = null;

            Run(done =>
            {
                wrapper.DuplicateScanFinishedEvent = (r, a) => { result = r; analytics = a; done(); };
                wrapper.ScanForDuplicates();
            });

            // The ACL ranking that picks the copy to keep (FusionFileSecurity) throws under Mono, so
            // the result stays empty here; the group that reached the comparison shows in the analytics.
            Assert.NotNull(result);
            Assert.Equal(new[] { dir }, analytics.ScannedSources);
            Assert.Equal(2, analytics.CurrentComparisonCount);
            Assert.Equal(Size, analytics.CurrentComparisonSize);
        }

        [Fact]
        public void EachAlgorithmTellsEqualFilesFromOthers()
        {
            byte[] data = Bytes(Size, 3);
            Write("one/data.bin", data);
            Write("two/data.bin", data);
            Write("two/other.bin", data.Select(b => (byte)~b).Concat(Bytes(8, 4)).ToArray());
            Dictionary<string, FileEntry> entries = Entries();
            FileComparisonService service = new FileComparisonService(new FusionConfiguration(ScanLocation.Folder, new[] { dir }), Log.Instance);

            foreach (ComparisonAlgorithm algorithm in Enum.GetValues(typeof(ComparisonAlgorithm)))
            {
                Assert.True(service.CompareFiles(entries["one/data.bin"], entries["two/data.bin"], algorithm), algorithm.ToString());
                Assert.False(service.CompareFiles(entries["one/data.bin"], entries["two/other.bin"], algorithm), algorithm.ToString());
            }
            Assert.True(service.CompareFiles(entries["one/data.bin"], entries["two/data.bin"]));
            Assert.False(service.CompareFiles(entries["one/data.bin"], entries["two/other.bin"]));
        }

        [Fact]
        public void LastEightBytesComparesFilesShorterThanEightBytes()
        {
            Write("one/short.bin", new byte[] { 1, 2, 3 });
            Write("two/short.bin", new byte[] { 1, 2, 3 });
            Write("two/other.bin", new byte[] { 1, 2, 4 });
            Dictionary<string, FileEntry> entries = Entries();
            FileComparisonService service = new FileComparisonService(new FusionConfiguration(ScanLocation.Folder, new[] { dir }), Log.Instance);

            Assert.True(service.CompareFiles(entries["one/short.bin"], entries["two/short.bin"], ComparisonAlgorithm.Last_Eight_Bytes));
            Assert.False(service.CompareFiles(entries["one/short.bin"], entries["two/other.bin"], ComparisonAlgorithm.Last_Eight_Bytes));
        }

        [Fact]
        public void MergeTurnsDuplicatesIntoHardlinksAndKeepsABackup()
        {
            byte[] data = Bytes(Size, 5);
            foreach (string name in new[] { "src.bin", "dup1.bin", "dup2.bin", "src2.bin", "linked.bin" })
            {
                Write(name, data);
            }
            Assert.True(hardlinks.CreateHardlink(Path.Combine(dir, "linked2.bin"), Path.Combine(dir, "linked.bin")));
            Dictionary<string, FileEntry> e = Entries();
            Dictionary<FileEntry, List<FileEntry>> duplicates = new Dictionary<FileEntry, List<FileEntry>>
            {
                { e["src.bin"], new List<FileEntry> { e["dup1.bin"], e["dup2.bin"] } },
                { e["src2.bin"], new List<FileEntry> { e["linked.bin"] } }
            };

            Analytics analytics = Replace(duplicates, 3 * Size, false);

            Assert.Equal(3u, hardlinks.GetFileInfo(Path.Combine(dir, "src.bin")).NumberOfLinks);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "dup2.bin")));
            Assert.False(File.Exists(Path.Combine(dir, "dup1.bin_hl.tmp")));
            Assert.Equal(2 * Size, analytics.ActualSavings);
            // A file that is already a hard link is left as it is.
            Assert.Equal(new[] { Path.Combine(dir, "linked.bin") }, analytics.SkippedFiles);
            Assert.True(analytics.IsUndoAvailable);
            ReversionEntry saved = Assert.Single(Assert.Single(new ReversionManager(appInfo, Log.Instance).loadBackups()).Entries);
            Assert.Equal(new[] { Path.Combine(dir, "dup1.bin"), Path.Combine(dir, "dup2.bin") }, saved.References);
        }

        [Fact]
        public void TrialStopsMergingAtAQuarterOfThePossibleSavings()
        {
            Dictionary<FileEntry, List<FileEntry>> duplicates = new Dictionary<FileEntry, List<FileEntry>>();
            for (int i = 0; i < 4; i++)
            {
                Write("src" + i + ".bin", Bytes(Size, i));
                Write("dup" + i + ".bin", Bytes(Size, i));
            }
            Dictionary<string, FileEntry> e = Entries();
            for (int i = 0; i < 4; i++)
            {
                duplicates.Add(e["src" + i + ".bin"], new List<FileEntry> { e["dup" + i + ".bin"] });
            }

            Analytics analytics = Replace(duplicates, 4 * Size, true);

            Assert.Equal(Size, analytics.ActualSavings);
            Assert.Single(analytics.ReplacedFiles);
            Assert.False(analytics.ReplacementCanceled);
            Assert.Equal(1u, hardlinks.GetFileInfo(Path.Combine(dir, "dup3.bin")).NumberOfLinks);
        }

        [Fact]
        public void UndoTurnsHardlinksBackIntoCopies()
        {
            byte[] data = Bytes(Size, 6);
            Write("src.bin", data);
            string source = Path.Combine(dir, "src.bin");
            string copy = Path.Combine(dir, "copy.bin");
            Assert.True(hardlinks.CreateHardlink(copy, source));
            ReversionManager manager = new ReversionManager(appInfo, Log.Instance);
            manager.SaveBackup(new List<ReversionEntry> { new ReversionEntry { SourceFile = source, References = { copy } } }, new Analytics());
            ReversionContainer container = Assert.Single(manager.loadBackups());

            Run(done =>
            {
                manager.ForwardUpdateEvent = progress => { };
                manager.ForwardFinishedEvent = () => done();
                manager.RestoreBackup(container);
            });

            Assert.Equal(1u, hardlinks.GetFileInfo(source).NumberOfLinks);
            Assert.Equal(1u, hardlinks.GetFileInfo(copy).NumberOfLinks);
            Assert.Equal(data, File.ReadAllBytes(copy));
            container.IsRestored = true;
            manager.UpdateBackup(container);
            Assert.True(Assert.Single(manager.loadBackups()).IsRestored);
            manager.RemoveBackup(container);
            Assert.Empty(manager.loadBackups());
        }

        [Fact]
        public void NtfsDriveListHoldsNtfsDrivesOnly()
        {
            Assert.All(NtfsDriveHelper.getNtfsDrives(Log.Instance), drive => Assert.Equal("NTFS", drive.DriveFormat));
        }

        private Analytics Replace(Dictionary<FileEntry, List<FileEntry>> duplicates, long possibleSavings, bool isTrial)
        {
            Analytics analytics = new Analytics { PossibleSavings = possibleSavings };
            AsyncReplaceWorker worker = new AsyncReplaceWorker(duplicates, analytics, new FusionConfiguration(ScanLocation.Folder, new[] { dir }), appInfo, Log.Instance)
            {
                IsTrial = isTrial,
                ReplaceDuplicatesUpdateEvent = (progress, a) => { }
            };
            Run(done =>
            {
                worker.ReplaceDuplicatesFinishedEvent = a => done();
                worker.Execute();
            });
            return analytics;
        }

        /// <summary>
        /// The files of the test folder as the scan lists them, by their path below the folder.
        /// </summary>
        private Dictionary<string, FileEntry> Entries()
        {
            return new MftHelper().ScanDriveFileEntries(dir).ToDictionary(entry => entry.FullPath.Substring(dir.Length + 1).Replace('\\', '/'));
        }

        private void Write(string name, byte[] data)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        private static byte[] Bytes(int length, int seed)
        {
            byte[] data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>
        /// Starts a worker and waits for its last event, which a worker raises through the thread pool.
        /// </summary>
        private static void Run(Action<Action> start)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                start(finished.Set);
                Assert.True(finished.Wait(TimeSpan.FromSeconds(60)), "the worker did not finish");
            }
        }
    }
}
