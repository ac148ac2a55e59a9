/*
 * Counts and empties the sent, trash and spam folders of Thunderbird, Outlook Express or Windows
 * Mail, and Windows Live Mail, for one client code fixed at construction. CheckStatus refreshes
 * six cached counters, a count and a byte size for each folder. The public getters only return
 * those cached values, so they are current only after a CheckStatus call. CleanMails deletes
 * folder contents and resets the matching counters to zero. Thunderbird and Windows Live Mail are
 * handled by reading and deleting files in their profile folders. Outlook Express and Windows Mail
 * go through a separate wrapper executable whose runs one static lock serializes across all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorneZa;
using Microsoft.Win32;
using OutlookCleaner;

namespace EmailCleaner
{
    public class EmlCleaner : IDisposable, IEmlCleaner
    {
        private static readonly object OutlookSyncRoot = new object();
        private static readonly object SyncRoot = new object();
        private static readonly object SyncRootOl = new object();
        /// <summary>
        /// Shared by every instance and by the static check, so only one wrapper process runs at a
        /// time.
        /// </summary>
        private static readonly object SyncRootOutlookExpressWrapper = new object();
        /// <summary>
        /// Client code compared with the EmailClient values to choose the Thunderbird, OE or
        /// Windows Live Mail routines.
        /// </summary>
        private readonly int _clientCode;


        /// <summary>
        /// Cached results of the last CheckStatus, set to zero by cleaning, and 0 before the first
        /// refresh.
        /// </summary>
        private int _deletedObjectsNumber;
        private long _deletedObjectsSpaceUsed;
        private EmlCleaner _objEmailCleaner;
        private int _sentMailsNumber;
        private long _sentMailsSpaceUsed;
        private int _spamFolderNumber;
        private long _spamFolderSpaceUsed;

        /// <summary>
        /// Empties the name tables. After this the dictionary lookups in counting and cleaning
        /// throw KeyNotFoundException.
        /// </summary>
        public void Dispose()
        {
            _thunderBirdFiles.Clear();
            _thunderBirdFolders.Clear();
            _windowsLiveFiles.Clear();
            _windowsLiveFolders.Clear();
        }

        /// <summary>
        /// Maps a folder category (Sent, Trash, Spam) to candidate Thunderbird mailbox file names.
        /// All names are tried, including the German ones.
        /// </summary>
        private readonly Dictionary<string, List<string>> _thunderBirdFiles = new Dictionary<string, List<string>>();

        /// <summary>
        /// Key Mail holds the mail root subfolders that GetThunderBirdProfiles appends to each
        /// profile path.
        /// </summary>
        private readonly Dictionary<string, List<string>> _thunderBirdFolders = new Dictionary<string, List<string>>();

        /// <summary>
        /// Maps a folder category to Windows Live Mail folder names, which are matched exactly
        /// against subfolder names.
        /// </summary>
        private readonly Dictionary<string, List<string>> _windowsLiveFiles = new Dictionary<string, List<string>>();

        private readonly Dictionary<string, List<string>> _windowsLiveFolders = new Dictionary<string, List<string>>();


        /// <summary>
        /// The keys Sent, Trash and Spam added here are the keys the counting and deleting methods
        /// look up, so all three must stay in both file tables.
        /// </summary>
        public EmlCleaner(int emailClientCode)
        {
            _clientCode = emailClientCode;
            var sentFilesThunderBird = new List<string> { "Sent", "Gesendet" };
            _thunderBirdFiles.Add("Sent", sentFilesThunderBird);

            var trashFilesThunderBird = new List<string> { "Trash", "Müll" };
            _thunderBirdFiles.Add("Trash", trashFilesThunderBird);

            var spamFilesThunderBird = new List<string> { "Spam", "Junk" };
            _thunderBirdFiles.Add("Spam", spamFilesThunderBird);

            var mailFolder = new List<string> { "Mail", "ImapMail", "Pop3Mail" };
            _thunderBirdFolders.Add("Mail", mailFolder);

            var sentItemsWinmail = new List<string> { "Sent Items" };
            _windowsLiveFiles.Add("Sent", sentItemsWinmail);

            var deletedItemsWinmail = new List<string> { "Deleted Items" };
            _windowsLiveFiles.Add("Trash", deletedItemsWinmail);

            var junkEMailWinmail = new List<string> { "Junk E-mail" };
            _windowsLiveFiles.Add("Spam", junkEMailWinmail);
        }

        /// <summary>
        /// Codes 0 to 3 line up with the int values of EmailClients, so THUNDERBIRD,
        /// OUTLOOK_EXPRESS and LIVEMAIL arrive here as ThunderBird, OE_WinMail and
        /// Windows_Live_Mail.
        /// </summary>
        private enum EmailClient
        {
            ThunderBird = 0,
            Outlook,
            OE_WinMail,
            Windows_Live_Mail
        }

        private int sentMails_Number
        {
            get { return _sentMailsNumber; }
            set { _sentMailsNumber = value; }
        }

        private long sentMails_spaceUsed
        {
            get { return _sentMailsSpaceUsed; }
            set { _sentMailsSpaceUsed = value; }
        }

        private int deletedObjects_Number
        {
            get { return _deletedObjectsNumber; }
            set { _deletedObjectsNumber = value; }
        }

        private long deletedObjects_spaceUsed
        {
            get { return _deletedObjectsSpaceUsed; }
            set { _deletedObjectsSpaceUsed = value; }
        }

        private int spamFolder_Number
        {
            get { return _spamFolderNumber; }
            set { _spamFolderNumber = value; }
        }

        private long spamFolder_spaceUsed
        {
            get { return _spamFolderSpaceUsed; }
            set { _spamFolderSpaceUsed = value; }
        }

        /// <summary>
        /// Chooses one delete routine by client code; code 1 matches none and does nothing. Any
        /// exception, such as a missing wrapper or a file in use, is swallowed, so the counters may
        /// be only partly reset.
        /// </summary>
        public void CleanMails(bool sentMails, bool deteledObjects, bool spamFolder)
        {
            try
            {
                if (_clientCode == (int)EmailClient.ThunderBird)
                {
                    DeleteThunderBirdMails(sentMails, deteledObjects, spamFolder);
                }

                if (_clientCode == (int)EmailClient.OE_WinMail)
                {
                    DeleteOeWinMails(sentMails, deteledObjects, spamFolder);
                }

                if (_clientCode == (int)EmailClient.Windows_Live_Mail)
                {
                    DeleteWLM(sentMails, deteledObjects, spamFolder);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes the cached counts for Thunderbird, Outlook Express or Windows Mail, and
        /// Windows Live Mail.
        /// </summary>
        public void CheckStatus()
        {
            // The branches are exclusive, and a code other than 0, 2 or 3 leaves the counters
            // unchanged.
            if (_clientCode == (int)EmailClient.ThunderBird)
            {
                SetCountsThunderBird();
            } //Thunderbird

            if (_clientCode == (int)EmailClient.OE_WinMail)
            {
                SetCountsOeWinMail();
            } //Outlook Express - Windows Mail

            if (_clientCode == (int)EmailClient.Windows_Live_Mail)
            {
                SetCountsWLM();
            } //Windows Live Mail
        }


        /// <summary>
        /// Runs the wrapper once per selected folder with a one-letter argument (S, J or D) and
        /// waits for each run to exit before the next. Sent and trash counters are zeroed up front
        /// even when not selected. Spam counters are zeroed only when spam is cleaned.
        /// </summary>
        private void DeleteOeWinMails(bool sentMails, bool deteledObjects, bool spamFolder)
        {
            sentMails_Number = 0;
            sentMails_spaceUsed = 0;
            deletedObjects_Number = 0;
            deletedObjects_spaceUsed = 0;

            using (var deleteOeMailProcess = new Process())
            {
                // GetWrapperExePath throws when the executable is missing, which ends the clean
                // before the wrapper ever runs.
                deleteOeMailProcess.StartInfo = new ProcessStartInfo(GetWrapperExePath());

                if (sentMails)
                {
                    // The same Process object is started again for each folder with a new
                    // argument, after the previous run has exited.
                    deleteOeMailProcess.StartInfo.Arguments = "S";
                    lock (SyncRootOutlookExpressWrapper)
                    {
                        deleteOeMailProcess.Start();
                        deleteOeMailProcess.WaitForExit();
                    }
                    sentMails_Number = 0;
                    sentMails_spaceUsed = 0;
                }

                if (spamFolder)
                {
                    deleteOeMailProcess.StartInfo.Arguments = "J";
                    lock (SyncRootOutlookExpressWrapper)
                    {
                        deleteOeMailProcess.Start();
                        deleteOeMailProcess.WaitForExit();
                    }
                    spamFolder_Number = 0;
                    spamFolder_spaceUsed = 0;
                }

                if (deteledObjects)
                {
                    deleteOeMailProcess.StartInfo.Arguments = "D";
                    lock (SyncRootOutlookExpressWrapper)
                    {
                        deleteOeMailProcess.Start();
                        deleteOeMailProcess.WaitForExit();
                    }
                    deletedObjects_Number = 0;
                    deletedObjects_spaceUsed = 0;
                }
            }
        }

        /// <summary>
        /// Each path from GetThunderBirdProfiles is one mail root. The selected categories are
        /// cleared under every root and their counters zeroed.
        /// </summary>
        private void DeleteThunderBirdMails(bool sentMails, bool deteledObjects, bool spamFolder)
        {
            List<string> profiles = GetThunderBirdProfiles();

            foreach (string profile in profiles)
            {
                if (sentMails)
                {
                    List<string> possibleFileNames = _thunderBirdFiles["Sent"];
                    DeleteThunderBirdFile(profile, possibleFileNames);
                    sentMails_Number = 0;
                    sentMails_spaceUsed = 0;
                }

                if (deteledObjects)
                {
                    List<string> possibleFileNames = _thunderBirdFiles["Trash"];
                    DeleteThunderBirdFile(profile, possibleFileNames);
                    deletedObjects_Number = 0;
                    deletedObjects_spaceUsed = 0;
                }

                if (spamFolder)
                {
                    List<string> possibleFileNames = _thunderBirdFiles["Spam"];
                    DeleteThunderBirdFile(profile, possibleFileNames);
                    spamFolder_Number = 0;
                    spamFolder_spaceUsed = 0;
                }
            }
        }


        /// <summary>
        /// Reads the Windows Live Mail store root from the current user's registry. If the key is
        /// missing or reading fails, the default store folder under the local application data
        /// folder is returned. A key with no "Store Root"
        /// value throws on ToString, is caught, and also falls back to the default.
        /// </summary>
        private static string GetStoragePathWLM()
        {
            string defaultPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Microsoft\Windows Live Mail");
            RegistryKey keyUserLocation = null;

            try
            {
                keyUserLocation = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Live Mail");

                if (keyUserLocation != null)
                {
                    return keyUserLocation.GetValue("Store Root").ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (keyUserLocation != null)
                {
                    keyUserLocation.Close();
                }
            }

            return defaultPath;
        }

        /// <summary>
        /// Deleting reuses GetWinLiveMailCount with isDelete true. Its count and size outputs are
        /// discarded and the counters are zeroed directly.
        /// </summary>
        private void DeleteWLM(bool sentMails, bool deteledObjects, bool spamFolder)
        {
            string storagepath = GetStoragePathWLM();

            if (sentMails)
            {
                int count;
                long folderSize;
                GetWinLiveMailCount(storagepath, "Sent", out count, out folderSize, true);
                sentMails_Number = 0;
                sentMails_spaceUsed = 0;
            }

            if (deteledObjects)
            {
                int count;
                long folderSize;
                GetWinLiveMailCount(storagepath, "Trash", out count, out folderSize, true);
                deletedObjects_Number = 0;
                deletedObjects_spaceUsed = 0;
            }

            if (spamFolder)
            {
                int count;
                long folderSize;
                GetWinLiveMailCount(storagepath, "Spam", out count, out folderSize, true);
                spamFolder_Number = 0;
                spamFolder_spaceUsed = 0;
            }
        }

        /// <summary>
        /// For each candidate name, looks in every direct subfolder of the mail root, such as Local
        /// Folders, for a mailbox file of that name. The mailbox is replaced by an empty file of
        /// the same name. The .msf file of that name is deleted even when the mailbox is absent.
        /// Example: a root with subfolder Local Folders and name Trash empties Local Folders\Trash
        /// and removes Local Folders\Trash.msf.
        /// </summary>
        private static void DeleteThunderBirdFile(string profile, List<string> possibleFileNames)
        {
            foreach (string possibleFileName in possibleFileNames)
            {
                var profileDir = new DirectoryInfo(profile);
                if (profileDir.Exists)
                {
                    DirectoryInfo[] afolders = profileDir.GetDirectories();

                    foreach (DirectoryInfo afolder in afolders)
                    {
                        string file = Path.Combine(afolder.FullName, possibleFileName);
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                            File.Create(file).Dispose();
                        }
                        file = Path.Combine(afolder.FullName, possibleFileName + ".msf");
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
        }

        internal static bool CheckOutlookExpressWrapperWorks(ErrorHandler logger)
        {
            try
            {
                using (var process = new Process())
                {
                    string arguments = "I"; //Index

                    var startInfo = new ProcessStartInfo(GetWrapperExePath())
                    {
                        Arguments = arguments
                    };
                    process.StartInfo = startInfo;
                    lock (SyncRootOutlookExpressWrapper)
                    {
                        process.Start();
                        process.WaitForExit();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.LogInfo("Error whilte testing " + (Environment.Is64BitProcess
                        ? "CheckOutlookExpressWrapper64.exe: "
                        : "CheckOutlookExpressWrapper.exe: ") + e);
                }
                return false;
            }
        }

        /// <summary>
        /// Chooses the 64-bit or 32-bit wrapper by the bitness of the current process and expects
        /// it in the application's startup folder.
        /// </summary>
        private static string GetWrapperExePath()
        {
            string path = Path.Combine(Application.StartupPath,
                Environment.Is64BitProcess ? "OutlookExpressWrapper64.exe" : "OutlookExpressWrapper.exe");
            if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
            return path;
        }

        /// <summary>
        /// Runs the wrapper with I, then reads its results from output.txt, opened relative to the
        /// current working directory. The first line holds pipe-separated fields: sent bytes, sent
        /// count, trash bytes, trash count, spam bytes and spam count. Example: 1200|3|500|2|0|0|
        /// splits into seven fields, the last one empty, and records 3 sent mails using 1200 bytes.
        /// </summary>
        private void SetCountsOeWinMail()
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = GetWrapperExePath();
                process.StartInfo.Arguments = "I"; //Index
                lock (SyncRootOutlookExpressWrapper)
                {
                    process.Start();
                    process.WaitForExit();
                }
            }

            int sentSize = 0;
            int deletedItemsSize = 0;
            int sentCount = 0;
            int deleteItemCount = 0;
            using (var sr = new StreamReader("output.txt"))
            {
                string line = sr.ReadLine();
                string[] colsL = line.Split("|".ToCharArray());
                // With fewer than seven fields the locals stay zero, so the sent and trash
                // counters become 0 while the spam counters keep their earlier values. A field
                // that is not an integer makes Convert.ToInt32 throw.
                if (colsL.Length >= 7)
                {
                    sentSize = Convert.ToInt32(colsL[0]);
                    sentCount = Convert.ToInt32(colsL[1]);
                    deletedItemsSize = Convert.ToInt32(colsL[2]);
                    deleteItemCount = Convert.ToInt32(colsL[3]);
                    spamFolder_spaceUsed = Convert.ToInt32(colsL[4]);
                    spamFolder_Number = Convert.ToInt32(colsL[5]);
                }
            }

            sentMails_Number = sentCount;
            deletedObjects_Number = deleteItemCount;
            deletedObjects_spaceUsed = deletedItemsSize;
            sentMails_spaceUsed = sentSize;
        }


        /// <summary>
        /// Sums counts and bytes across every mail root of every profile, then writes all six
        /// counters at the end. A read error partway through therefore leaves the earlier values in
        /// place.
        /// </summary>
        private void SetCountsThunderBird()
        {
            List<string> profiles = GetThunderBirdProfiles();

            int sentCount = 0;
            int deletedItemCount = 0;
            int spamCount = 0;

            long sentSize = 0;
            long deletedItemSize = 0;
            long spamSize = 0;


            foreach (string profile in profiles)
            {
                sentCount += GetEmailCount(profile, "Sent");
                deletedItemCount += GetEmailCount(profile, "Trash");
                spamCount += GetEmailCount(profile, "Spam");

                sentSize += GetThunderBirdFolderSize(profile, "Sent");
                deletedItemSize += GetThunderBirdFolderSize(profile, "Trash");
                spamSize += GetThunderBirdFolderSize(profile, "Spam");
            }

            deletedObjects_Number = deletedItemCount;
            deletedObjects_spaceUsed = deletedItemSize;
            sentMails_Number = sentCount;
            sentMails_spaceUsed = sentSize;
            spamFolder_Number = spamCount;
            spamFolder_spaceUsed = spamSize;
        }


        /// <summary>
        /// Windows Live Mail counting. CheckStatus calls it for code 3.
        /// </summary>
        private void SetCountsWLM()
        {
            int sentCount = 0;
            int deleteCount = 0;
            int spamCount = 0;

            long sentSize = 0;
            long deleteSize = 0;
            long spamSize = 0;

            string storagePathWLM = GetStoragePathWLM();
            // GetWinLiveMailCount sets both outputs to zero itself before counting, so each
            // folder's totals start fresh.
            GetWinLiveMailCount(storagePathWLM, "Sent", out sentCount, out sentSize, false);
            GetWinLiveMailCount(storagePathWLM, "Trash", out deleteCount, out deleteSize, false);
            GetWinLiveMailCount(storagePathWLM, "Spam", out spamCount, out spamSize, false);

            deletedObjects_Number = deleteCount;
            deletedObjects_spaceUsed = deleteSize;
            sentMails_Number = sentCount;
            sentMails_spaceUsed = sentSize;
            spamFolder_Number = spamCount;
            spamFolder_spaceUsed = spamSize;
        }

        /// <summary>
        /// Parses Profiles.ini by position. After each line starting with [Profile, it reads
        /// IsRelative from two lines down and Path from three lines down, taking the text after =.
        /// This needs at least three lines after each header, in that order. Relative paths are
        /// joined to the roaming Thunderbird folder, so Path=Profiles/x.default becomes
        /// ...\Thunderbird\Profiles\x.default. Each profile yields six entries: Mail, ImapMail and
        /// Pop3Mail, each with and without a Local Folders suffix. A missing file gives an empty
        /// list.
        /// </summary>
        private List<string> GetThunderBirdProfiles()
        {
            var arr = new List<string>();
            string profilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                 @"\Thunderbird\Profiles.ini";
            if (File.Exists(profilePath))
            {
                string[] profiles = File.ReadAllLines(profilePath);
                List<string> folders = _thunderBirdFolders["Mail"];

                for (int i = 0; i < profiles.Count(); i++)
                {
                    if (profiles[i].StartsWith("[Profile"))
                    {
                        int isRelative = profiles[i + 2].Split("=".ToCharArray())[1] == "1" ? 1 : 0;
                        string path = profiles[i + 3].Split("=".ToCharArray())[1].Replace('/', '\\');

                        if (isRelative == 1)
                        {
                            path =
                                Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                    @"\Thunderbird",
                                    path);
                        }

                        foreach (string folder in folders)
                        {
                            arr.Add(path + "\\" + folder + "\\");
                            arr.Add(path + "\\" + folder + "\\Local Folders\\");
                        }

                        // Skips the three lines just read for this profile.
                        i += 3;
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Adds the byte length of every mailbox file with a candidate name found in a direct
        /// subfolder of the root. .msf files are not counted.
        /// </summary>
        private long GetThunderBirdFolderSize(string profilePath, string fileName)
        {
            long size = 0;
            List<string> possibleFileNames = _thunderBirdFiles[fileName];
            foreach (string possibleFileName in possibleFileNames)
            {
                var profileDir = new DirectoryInfo(profilePath);
                if (profileDir.Exists)
                {
                    DirectoryInfo[] afolders = profileDir.GetDirectories();
                    foreach (DirectoryInfo afolder in afolders)
                    {
                        var file = new FileInfo(Path.Combine(afolder.FullName, possibleFileName));
                        if (file.Exists) size += file.Length;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Estimates messages by reading each matching mailbox line by line and counting lines that
        /// contain MESSAGE-ID or CONTENT-TYPE:, in any letter case. A line with both adds 1. A
        /// message with a Message-ID line and a Content-Type: line adds 2, and body lines
        /// mentioning either also count.
        /// </summary>
        private int GetEmailCount(string profilePath, string fileName)
        {
            int emailCount = 0;
            List<string> possibleFileNames = _thunderBirdFiles[fileName];

            foreach (string possibleFileName in possibleFileNames)
            {
                var profileDir = new DirectoryInfo(profilePath);
                if (profileDir.Exists)
                {
                    DirectoryInfo[] afolders = profileDir.GetDirectories();

                    foreach (DirectoryInfo afolder in afolders)
                    {
                        string file = Path.Combine(afolder.FullName, possibleFileName);
                        if (File.Exists(file))
                        {
                            using (StreamReader sr = File.OpenText(file))
                            {
                                while (sr.EndOfStream == false)
                                {
                                    string input = sr.ReadLine();
                                    if (!string.IsNullOrEmpty(input))
                                    {
                                        if (input.ToUpper().Contains("MESSAGE-ID"))
                                        {
                                            emailCount++;
                                        }
                                        else if (input.ToUpper().Contains("CONTENT-TYPE:"))
                                        {
                                            emailCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return emailCount;
        }


        /// <summary>
        /// Walks the store root, each account folder under it, then each subfolder whose name
        /// equals a candidate name exactly, case included. In delete mode it deletes only the files
        /// directly inside that folder and leaves count and size at 0. Otherwise it adds up the
        /// file count and their lengths. Example: Sent Items holding three 2048-byte files gives
        /// count 3 and size 6144.
        /// </summary>
        private void GetWinLiveMailCount(string profilePath, string fileName, out int count, out long folderSize,
            bool isDelete)
        {
            count = 0;
            folderSize = 0;
            List<string> possibleFileNames = _windowsLiveFiles[fileName];
            var profileDir = new DirectoryInfo(profilePath);
            if (profileDir.Exists)
            {
                DirectoryInfo[] accDir = profileDir.GetDirectories();

                foreach (DirectoryInfo directoryInfo in accDir)
                {
                    string[] accFile = Directory.GetFiles(directoryInfo.FullName, "*.oeaccount");

                    DirectoryInfo[] afolders = directoryInfo.GetDirectories();

                    foreach (DirectoryInfo afolder in afolders)
                    {
                        foreach (string possibleFileName in possibleFileNames)
                        {
                            if (afolder.Name == possibleFileName)
                            {
                                if (isDelete)
                                {
                                    foreach (FileInfo file in afolder.GetFiles())
                                    {
                                        if (File.Exists(file.FullName))
                                        {
                                            File.Delete(file.FullName);
                                        }
                                    }
                                }
                                else
                                {
                                    count = count + afolder.GetFiles().Length;
                                    foreach (FileInfo file in afolder.GetFiles())
                                    {
                                        var listedFile = new FileInfo(file.FullName);
                                        folderSize += listedFile.Length;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These getters return the values cached by the last CheckStatus, or 0 after the matching
        /// folder was cleaned.
        /// </summary>
        public long GetSpamFolderSpaceUsed()
        {
            return spamFolder_spaceUsed;
        }

        public long GetSentMailsSpaceUsed()
        {
            return sentMails_spaceUsed;
        }

        public long GetDeletedObjectsSpaceUsed()
        {
            return deletedObjects_spaceUsed;
        }

        public int GetSpamFolderNumber()
        {
            return spamFolder_Number;
        }

        public int GetSentMailsNumber()
        {
            return sentMails_Number;
        }

        public int GetDeletedObjectsNumber()
        {
            return deletedObjects_Number;
        }
    }
}
