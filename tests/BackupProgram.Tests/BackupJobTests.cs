using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AbApi.Models;
using AbCommons.Enums;
using AbCommons.Helper;
using Backup;
using Backup.Api;
using VelroRix;
using DeviceNotificationService;
using Xunit;

namespace BackupProgram.Tests
{
    // Indexer.PasswordRequest is static: tests run one at a time.
    [CollectionDefinition("static", DisableParallelization = true)]
    public class StaticCollection { }

    [Collection("static")]
    public class BackupJobTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "BackupProgramTests_" + Guid.NewGuid().ToString("N"));
        private readonly string src;
        private readonly string archive;

        public BackupJobTests()
        {
            src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "docs", "sub"));
            archive = Path.Combine(dir, "target", "job.abbackup");
        }

        public void Dispose()
        {
            Indexer.PasswordRequest = null;
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(src, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A plan of one folder, the ".doc" files of the source "disk" and a single file.</summary>
        private BackupJob MakeJob()
        {
            var job = new BackupJob { Name = "Test", SubPath = archive, Incremental = true };
            var disk = new BackupJob.Disk(new LogicalDisk { Name = src });
            disk.Dirs.Add(Path.Combine(src, "docs"));
            disk.FileTypes.Add(".doc");
            job.Disks.Add(disk);
            return job;
        }

        private static void RunToEnd(BackupJob job)
        {
            using (var done = new ManualResetEventSlim())
            {
                EventHandler finished = (s, e) => done.Set();
                job.Finnish += finished;
                job.Start(false);
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
                job.Finnish -= finished;
            }
            Assert.False(job.IsRunning);
        }

        [Fact]
        public void A_job_backs_up_its_plan_then_only_the_changes_and_the_archive_restores_the_latest_state()
        {
            var files = new Dictionary<string, string>
            {
                [Write(Path.Combine("docs", "a.txt"), "a")] = "a",
                [Write(Path.Combine("docs", "sub", "b.txt"), "b")] = "b",
                [Write("letter.doc", "doc")] = "doc",
                [Write("single.txt", "single")] = "single",
            };
            string other = Write("other.txt", "not in the plan");
            string changed = files.Keys.First(), gone = files.Keys.ElementAt(1);
            BackupJob job = MakeJob();
            job.StaticFiles.Add(files.Keys.Last());

            RunToEnd(job);
            Assert.True(job.LastException == null, job.LastException?.Message);
            Assert.True(job.LastRun > DateTime.UtcNow.AddMinutes(-1));

            File.WriteAllText(changed, "a2");
            File.SetLastWriteTimeUtc(changed, DateTime.UtcNow.AddMinutes(1));
            files[changed] = "a2";
            File.Delete(gone);
            files.Remove(gone);
            string added = Write(Path.Combine("docs", "sub", "c.txt"), "c");
            files[added] = "c";
            int handedOn = -1;
            job.FilesRemaining += (sender, offset, count) => handedOn = count;
            RunToEnd(job);
            Assert.True(job.LastException == null, job.LastException?.Message);
            Assert.Equal(2, handedOn);

            string target = Path.Combine(dir, "out");
            using (var restorer = new Restorer(archive))
            {
                Assert.Equal(2, restorer.Index.GetBackupParts().Count);
                List<ApiFile> latest = restorer.Index.GetIncrementalFiles();
                Assert.Equal(files.Count, latest.Count);
                restorer.Restore(latest, new StatusHandler(TimeSpan.FromSeconds(1)), toPath: target);
                Assert.Empty(restorer.NotRestored);

                // The changed file lists both its versions, and the first part restores its first one.
                ApiFile first = restorer.Index.GetIncrementalFiles(restorer.Index.GetBackupParts()[0]).Single(f => f.Path.EndsWith("a.txt"));
                Assert.Equal(2, restorer.Index.GetAllVersionsOfAFile(first).Count);
                restorer.Restore(new List<ApiFile> { first }, new StatusHandler(TimeSpan.FromSeconds(1)), toPath: target + "1");
            }
            foreach (var file in files)
                Assert.Equal(file.Value, File.ReadAllText(target + file.Key));
            Assert.False(File.Exists(target + other));
            Assert.Equal("a", File.ReadAllText(target + "1" + changed));
        }

        [Fact]
        public void A_plan_loaded_from_the_plain_job_file_runs()
        {
            Write(Path.Combine("docs", "a.txt"), "a");
            var loaded = (BackupJob[])SerializationHelper.Deserialize(typeof(BackupJob[]), SerializationHelper.Serialize(new[] { MakeJob() }));

            RunToEnd(loaded.Single());
            Assert.True(loaded[0].LastException == null, loaded[0].LastException?.Message);
            using (var restorer = new Restorer(archive))
                Assert.Single(restorer.Index.GetIncrementalFiles());
        }

        [Fact]
        public void A_cancelled_run_records_no_error_and_no_run_and_leaves_the_archive_closed()
        {
            Write(Path.Combine("docs", "a.txt"), "a");
            BackupJob job = MakeJob();
            job.LoadBackupFiles += sender => sender.Cancel();

            RunToEnd(job);
            Assert.Null(job.LastException);
            Assert.Equal(default(DateTime), job.LastRun);
            Assert.False(Indexer.IsBrokenBackup(archive));
        }

        [Fact]
        public void A_job_password_protects_the_archive_and_later_runs_open_it_through_the_password_request()
        {
            Write(Path.Combine("docs", "a.txt"), "a");
            BackupJob job = MakeJob();
            job.Password = "secret";
            RunToEnd(job);
            Assert.True(job.LastException == null, job.LastException?.Message);
            Assert.True(Indexer.HasPassword(archive));
            Assert.Throws<BadBackupPasswordException>(() => new Restorer(archive));

            RunToEnd(job);
            Assert.NotNull(job.LastException);

            Indexer.PasswordRequest = (object sender, string file, out bool cancel, int tryCount, Exception e) =>
            {
                // As in App.PasswordRequest: with no stored password list (it can't be decrypted here) the user is asked.
                Assert.False(Settings.HasPassword(file));
                cancel = false;
                return "secret";
            };
            RunToEnd(job);
            Assert.True(job.LastException == null, job.LastException?.Message);
        }

        [Fact]
        public void The_update_check_tells_an_update_of_the_installed_major_version_from_a_new_one()
        {
            using (var server = new UpdateApiServer.UpdateApiServer(0, "ObrotiaBackup=7.5=http://127.0.0.1/setup.exe"))
            {
                Environment.SetEnvironmentVariable(AbApiCall.UrlSetting, server.Url);
                try
                {
                    ManualUpdateCheck Check(float version)
                    {
                        var check = new ManualUpdateCheck("ObrotiaBackup", version, LicenseTypeEnum.FULL, Settings.Language, Settings.SettingsKeeper);
                        check.DownloadUpdateInfo();
                        return check;
                    }
                    ManualUpdateCheck same = Check(7.0f), older = Check(6.0f), current = Check(7.5f);
                    Assert.True(same.HasSettingsUpdate() && !same.HasMajorUpdate());
                    Assert.Equal("7.5", (string)same.UpdateInfo.Data["version"]);
                    Assert.True(older.HasMajorUpdate() && !older.HasSettingsUpdate());
                    Assert.False(current.HasMajorUpdate() || current.HasSettingsUpdate());
                }
                finally
                {
                    Environment.SetEnvironmentVariable(AbApiCall.UrlSetting, null);
                }
            }
        }

        [Fact]
        public void Every_text_of_the_program_has_an_English_entry()
        {
            var language = new Language();
            var keys = XDocument.Load(Settings.Language.FileName).Root.Elements("entry").Select(e => (string)e.Attribute("key")).ToList();
            foreach (var property in typeof(Language).GetProperties().Where(p => p.PropertyType == typeof(string)))
            {
                Assert.Contains(property.Name, keys);
                Assert.Equal(Settings.Language.GetEntry(property.Name), property.GetValue(language));
            }
        }
    }
}
