using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Backup.Api;
using Xunit;

// Indexer.PasswordRequest is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backup.Tests
{
    public class BackupTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "BackupTests-" + Guid.NewGuid().ToString("N"));
        private readonly string archive;

        public BackupTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
            archive = Path.Combine(dir, "test.bak");
        }

        public void Dispose()
        {
            Indexer.PasswordRequest = null;
            Directory.Delete(dir, true);
        }

        private string Write(string name, byte[] data)
        {
            string path = Path.Combine(dir, "src", name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>A random file of two and a half parts, a compressible one, one in a subfolder.</summary>
        private Dictionary<string, byte[]> MakeFiles()
        {
            var random = new byte[Packet.PacketSize * 5 / 2];
            new Random(1).NextBytes(random);
            var text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("backup ", 20000)));
            return new[] { ("random.bin", random), ("text.txt", text), (Path.Combine("sub", "c.txt"), new byte[] { 1, 2, 3 }) }
                .ToDictionary(f => Write(f.Item1, f.Item2), f => f.Item2);
        }

        private static BackupFile[] ToBackup(IEnumerable<string> paths) => paths.Select(BackupFile.Create).ToArray();

        private static StatusHandler Status() => new StatusHandler(TimeSpan.FromSeconds(1));

        private static void AssertRestored(Dictionary<string, byte[]> files, string root = "")
        {
            foreach (var f in files)
                Assert.Equal(f.Value, File.ReadAllBytes(root + f.Key));
        }

        [Fact]
        public void Backup_then_restore_to_a_folder_and_in_place_gives_the_same_bytes()
        {
            var files = MakeFiles();
            using (var backuper = Backuper.Create(archive))
                backuper.AddFiles(ToBackup(files.Keys));

            Assert.False(Indexer.HasPassword(archive));
            Assert.False(File.Exists(archive + ".db"));
            string target = Path.Combine(dir, "out");
            using (var restorer = new Restorer(archive))
            {
                var all = restorer.Index.GetAllFiles();
                Assert.Equal(3, restorer.Index.GetFileParts(all.Single(f => f.Path.EndsWith("random.bin")).Id).Length);
                restorer.Restore(all, Status(), toPath: target);
                foreach (var f in files.Keys) File.Delete(f);
                restorer.Restore(all, Status());
                Assert.Empty(restorer.NotRestored);
            }
            AssertRestored(files);
            AssertRestored(files, target);
        }

        [Fact]
        public void Queue_stream_and_async_calls_write_and_restore()
        {
            var files = MakeFiles();
            var paths = files.Keys.ToList();
            using (var backuper = Backuper.Create(archive))
            {
                var queue = new QueueStream<BackupFile>();
                Exception error = null;
                var ready = new ManualResetEvent(false);
                backuper.StartAddFilesFromQueueStream(queue, (s, e) => ready.Set(), (s, e) => { error = e; ready.Set(); }, 1);
                foreach (var f in ToBackup(paths.Take(2))) queue.Enqueue(f);
                queue.WaitForEnd();
                queue.Dispose();
                Assert.True(ready.WaitOne(30000));
                Assert.Null(error);

                var status = Status();
                var finished = new ManualResetEvent(false);
                status.Finnish += (s, v, c) => finished.Set();
                backuper.AddFilesAsync(ToBackup(paths.Skip(2)), status);
                Assert.True(finished.WaitOne(30000));
                Assert.Equal(1, status.Value);
            }

            string target = Path.Combine(dir, "out");
            using (var restorer = new Restorer(archive))
            {
                var status = Status();
                var finished = new ManualResetEvent(false);
                status.Finnish += (s, v, c) => finished.Set();
                restorer.RestoreAsync(restorer.Index.GetAllFiles(), status, toPath: target);
                Assert.True(finished.WaitOne(30000));
            }
            AssertRestored(files, target);
        }

        [Fact]
        public void Index_lists_versions_parts_and_deletions_across_backup_runs()
        {
            string a = Write("a.txt", new byte[] { 1 }), b = Write("b.txt", new byte[] { 2 }), c = Write(Path.Combine("sub", "c.txt"), new byte[] { 3 });
            using (var backuper = Backuper.Create(archive))
                backuper.AddFiles(ToBackup(new[] { a, b, c }));
            File.WriteAllBytes(a, new byte[] { 4, 4 });
            File.SetLastWriteTimeUtc(a, DateTime.UtcNow.AddMinutes(1));
            using (var backuper = Backuper.Open(archive))
            {
                backuper.AddFiles(ToBackup(new[] { a }));
                backuper.Index.DeleteFiles(backuper.Index.GetAllFiles().Where(f => f.Path.EndsWith("b.txt")).ToList());
            }

            using (var restorer = new Restorer(archive))
            {
                var index = restorer.Index;
                string Names(IEnumerable<ApiFile> list) => string.Join(",", list.Select(f => Path.GetFileName(f.Path)).OrderBy(n => n));
                var parts = index.GetBackupParts();
                Assert.Equal(2, parts.Count);
                Assert.Equal("a.txt,a.txt,c.txt", Names(index.GetAllFiles()));
                var versions = index.GetAllVersionsOfAFile(index.GetAllFiles().First(f => f.Path.EndsWith("a.txt")));
                Assert.Equal(new long[] { 1, 2 }, versions.Select(v => v.Length).OrderBy(l => l));
                Assert.Equal("a.txt,c.txt", Names(index.GetIncrementalFiles()));
                Assert.Equal(2, index.GetIncrementalFiles().Single(f => f.Path.EndsWith("a.txt")).Length);
                // As of the first part: a's first version; b is left out as a file of that part deleted later.
                var first = index.GetIncrementalFiles(parts[0]);
                Assert.Equal("a.txt,c.txt", Names(first));
                Assert.Equal(1, first.Single(f => f.Path.EndsWith("a.txt")).Length);
                Assert.Equal("a.txt", Names(index.GetFilesInPath(Path.GetDirectoryName(a))));
                Assert.Single(index.GetDeletedFiles(parts[1]));
            }
        }

        [Fact]
        public void An_unclosed_archive_is_detected_repaired_and_restorable()
        {
            var files = MakeFiles();
            using (var backuper = Backuper.Create(archive))
            {
                backuper.AddFiles(ToBackup(files.Keys));
                // A file whose parts never reached the archive, as when the program stops mid-file.
                backuper.Index.AddFile(BackupFile.Init(Path.Combine(dir, "src", "cut.bin"), DateTime.UtcNow), 2);
            }
            Assert.False(Indexer.IsBrokenBackup(archive));
            // The state a stopped program leaves: no index behind the parts, a zero offset, the index beside.
            string index = Path.Combine(dir, "index.db");
            Indexer.ExtractIndex(archive, index);
            Assert.Equal("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(index), 0, 15));
            long at;
            using (var fs = File.Open(archive, FileMode.Open))
            {
                var offset = new byte[8];
                fs.Position = 1;
                fs.Read(offset, 0, 8);
                at = BitConverter.ToInt64(offset, 0);
                fs.SetLength(at);
                fs.Position = 1;
                fs.Write(new byte[8], 0, 8);
            }
            Assert.Throws<BackupBrokenAndIndexNotFoundException>(() => Indexer.ExtractIndex(archive, index));
            File.Move(index, archive + ".db");

            Assert.True(Indexer.IsBrokenBackup(archive));
            Indexer.Repair(archive);
            Assert.False(Indexer.IsBrokenBackup(archive));

            string target = Path.Combine(dir, "out");
            using (var restorer = new Restorer(archive))
            {
                var all = restorer.Index.GetAllFiles();
                Assert.DoesNotContain(all, f => f.Path.EndsWith("cut.bin"));
                restorer.Restore(all, Status(), toPath: target);
            }
            AssertRestored(files, target);
        }

        [Fact]
        public void A_password_archive_keeps_its_index_encrypted_and_asks_for_the_password()
        {
            var files = MakeFiles();
            using (var backuper = Backuper.Create(archive, "secret"))
                backuper.AddFiles(ToBackup(files.Keys));

            Assert.True(Indexer.HasPassword(archive));
            string index = Path.Combine(dir, "index.db");
            Indexer.ExtractIndex(archive, index);
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(index), 0, 15));
            Assert.Throws<BadBackupPasswordException>(() => new Restorer(archive));

            var tries = new List<int>();
            Indexer.PasswordRequest = (object sender, string file, out bool cancel, int tryCount, Exception e) =>
            {
                tries.Add(tryCount);
                cancel = false;
                return tryCount == 0 ? "wrong" : "secret";
            };
            string target = Path.Combine(dir, "out");
            using (var restorer = new Restorer(archive))
                restorer.Restore(restorer.Index.GetAllFiles(), Status(), toPath: target);
            Assert.Equal(new[] { 0, 1 }, tries);
            AssertRestored(files, target);
        }

        [Fact]
        public void Difference_finds_added_changed_and_deleted_files_without_the_excluded()
        {
            string keep = Write("keep.txt", new byte[1]), changed = Write("changed.txt", new byte[1]), added = Write("new.txt", new byte[1]);
            Write("skip.log", new byte[1]);
            string gone = Path.Combine(dir, "src", "gone.txt");
            var difference = new FileSystemDifference();
            difference.Directories.Add(Path.Combine(dir, "src"));
            difference.Exceptions.Add(new Regex(@"\.log$"));
            difference.BackupFiles.Add(BackupFile.Init(keep, File.GetLastWriteTimeUtc(keep)));
            difference.BackupFiles.Add(BackupFile.Init(changed, File.GetLastWriteTimeUtc(changed).AddHours(-1)));
            difference.BackupFiles.Add(BackupFile.Init(gone, DateTime.UtcNow));

            var result = difference.CreateDifference();
            Assert.Equal(new[] { added }, result.Adds);
            Assert.Equal(new[] { changed }, result.Changes);
            Assert.Equal(gone, result.Deletes.Single().Path);
        }

        [Fact]
        public void Codecs_and_ciphers_round_trip()
        {
            var data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("codec ", 5000)));
            foreach (var codec in new Backup.Api.Compression.ICompression[] { new SnappyCompression(), new GzipCompression(), new QuickLzCompression() })
            {
                var packed = codec.Compress(data);
                Assert.True(packed.Length < data.Length, codec.GetType().Name);
                Assert.Equal(data, codec.Decompress(packed));
            }

            var cipher = new ByteShiftCipher(6);
            var secret = cipher.Encrypt(new byte[] { 0, 250, 255 });
            Assert.Equal(new byte[] { 6, 0, 5 }, secret);
            Assert.Equal(new byte[] { 0, 250, 255 }, cipher.Decrypt(secret));
        }
    }
}
