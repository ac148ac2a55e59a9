using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;

namespace WashAndGo.Api
{
    /// <summary>
    /// Puts the files of a cleaning's archive back, at their old places or below RestorePath, on a
    /// thread of its own. The archives hold files only, so there is no registry part to restore.
    /// </summary>
    public class Restore
    {
        private readonly CleanProtocol _protocol;

        internal Restore(CleanProtocol protocol)
        {
            _protocol = protocol;
        }

        public event EventHandler Started;
        public event EventHandler Finished;
        public event EventHandler StatusChanged;
        public event EventHandler BadPassword;
        public event DynEventHandler<object, Exception> ExceptionHandler;

        public string UserDefinedPassword { get; set; }

        /// <summary>The folder to restore into; null for the files' old places.</summary>
        public Uri RestorePath { get; set; }

        public long FileCount { get; private set; }

        public long FileOffset { get; private set; }

        public bool RegistryDone { get; private set; }

        public bool Canceled { get; private set; }

        public bool IsBadPasswordOrException { get; private set; }

        public void Start()
        {
            Canceled = false;
            IsBadPasswordOrException = false;
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Cancel()
        {
            Canceled = true;
        }

        private void Run()
        {
            RegistryDone = true;
            FileOffset = 0;
            Started?.Invoke(this, EventArgs.Empty);
            try
            {
                using (ZipFile zip = ZipFile.Read(_protocol.BackupFile))
                {
                    zip.Password = UserDefinedPassword;
                    var entries = zip.Entries.Where(entry => !entry.IsDirectory).ToList();
                    FileCount = entries.Count;
                    foreach (ZipEntry entry in entries)
                    {
                        if (Canceled)
                            break;
                        string target = RestorePath == null ? OriginalPath(entry.FileName) : Path.Combine(RestorePath.LocalPath, entry.FileName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        // Extracted beside the target first, so that a wrong password or a broken
                        // entry leaves a file already there as it was.
                        string extracted = target + ".restoring";
                        try
                        {
                            using (FileStream stream = File.Create(extracted))
                                entry.Extract(stream);
                            File.Delete(target);
                            File.Move(extracted, target);
                        }
                        finally
                        {
                            File.Delete(extracted);
                        }
                        FileOffset++;
                        StatusChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (BadPasswordException)
            {
                IsBadPasswordOrException = true;
                BadPassword?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                IsBadPasswordOrException = true;
                ExceptionHandler?.Invoke(this, ex);
            }
            Finished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An entry keeps its file's path without the drive colon: "C/a/b.txt" was "C:\a\b.txt", and
        /// "tmp/b.txt" was "/tmp/b.txt".
        /// </summary>
        private static string OriginalPath(string entryName)
        {
            string[] parts = entryName.Split('/', '\\');
            if (parts[0].Length == 1 && char.IsLetter(parts[0][0]))
                return parts[0] + ":\\" + string.Join("\\", parts.Skip(1));
            return "/" + string.Join("/", parts);
        }
    }
}
