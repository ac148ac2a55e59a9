/*
 * Collects several independent helpers. CheckProcesses snapshots processes by name and can kill
 * them. Log setup first rotates and gzips older numbered log files, then configures log4net and
 * the error handler. SearchHelper mirrors a search's progress into its status controls and
 * App.MainViewModel on the UI thread. Assembly32Or64Checker copies the SQLite interop DLL matching
 * the process bitness next to the program, and Utils runs shutdown commands. InitLogging has to
 * run before Log.ErrorHandler or Log.Logger are read, because both are null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.IO;
using System.Xml.Serialization;
using GuiUtils;
using AbCommons.Models;
using ChuckCore.Perform;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo
{
    /// <summary>
    /// Holds the processes whose name matches Name as of the last Refresh. Nothing updates this on
    /// its own, so IsRunning and Kill act on that snapshot.
    /// </summary>
    internal class CheckProcesses
    {

        #region Construction

        public CheckProcesses(string name)
        {
            Name = name;

            Refresh();
        }

        /// <summary>
        /// Lets one Process.GetProcesses result be reused for several names.
        /// </summary>
        public CheckProcesses(string name, Process[] processes)
        {
            Name = name;

            Refresh(processes);
        }

        #endregion Construction

        #region Public Methods

        public void Refresh()
        {
            Refresh(Process.GetProcesses());
        }

        public void Refresh(Process[] processes)
        {
            // Both sides are upper-cased, so matching ignores case. ProcessName has no .exe
            // extension, which is why the constants below carry none.
            var p = processes.Where(item => item.ProcessName.ToUpper() == Name.ToUpper());

            // Either branch leaves m_processes non-null, which IsRunning and Kill rely on.
            if(p.Count() == 0) {
                m_processes = new List<Process>();

            } else {

                m_processes = p.ToList();
            }

        }


        public void Kill()
        {
            // Each process is killed separately. If a process has already exited or refuses, its
            // exception is swallowed and the loop goes on with the next one.
            foreach(var process in m_processes) {
                try
                {
                    process.Kill();
                }
                catch
                {}
            }

        }

        #endregion Public Methods

        #region Public Properties

        public string Name {
            get;
            set;
        }

        public bool IsRunning {
            get { return m_processes.Count > 0; }
        }

        #endregion Public Properties

        #region Private Members

        /// <summary>
        /// Every constructor fills this through Refresh, so it is never null after construction.
        /// </summary>
        private List<Process> m_processes;

        #endregion Private Members

        #region Static
        /// <summary>
        /// Upper-case names meant for Name; Refresh ignores case either way.
        /// </summary>
        public static readonly String CHROME = "CHROME";
        public static readonly String FIREFOX = "FIREFOX";
        public static readonly String INTERNETEXPLORER = "IEXPLORE";
        public static readonly String OPERA = "OPERA";
        public static readonly String SAFARI = "SAFARI";
        public static readonly String EDGE = "MICROSOFTEDGE";

        public static readonly String OUTLOOK = "OUTLOOK";
        public static readonly String THUNDERBIRD = "THUNDERBIRD";
        public static readonly String OUTLOOKEXPRESS = "MSIMN";
        public static readonly String WINMAIL = "WINMAIL";
        public static readonly String WINLMAIL = "WINLMAIL";
        #endregion Static
    }

    internal static class Log
    {
        /// <summary>
        /// Both this and _logger stay null until InitLogging runs.
        /// </summary>
        private static NorneZa.ErrorHandler _errorHandler = null;

        private static log4net.ILog _logger = null;

        internal static NorneZa.ErrorHandler ErrorHandler {
            get { return _errorHandler; }
        }

        internal static log4net.ILog Logger {
            get {
                return _logger;
            }
        }


        /// <summary>
        /// Init new Log
        /// </summary>
        /// <param name="type"></param>
        internal static void InitLogging(Type type, AppInformation appInfo)
        {
            // Rotation of older logs, keeping at most three compressed generations, runs before
            // log4net is configured below.
            LogCompress.CompressAndCleanup(3, App.Settings.ApplicationName);
            String filename = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obrotia", App.Settings.ApplicationName, "log", "WashAndGo.log");
            // Set before Configure is called so the configuration can read the full log path under
            // this property name.
            log4net.GlobalContext.Properties["WAGLogName"] = filename;
            log4net.Config.XmlConfigurator.Configure();
            _logger = log4net.LogManager.GetLogger(type);

            // Major and minor are joined with a dot and parsed with the invariant culture, so
            // version 3.2 becomes 3.2f whatever the user's decimal separator is.
            float version = float.Parse(string.Format("{0}.{1}", App.GetVersion().Major, App.GetVersion().Minor),
                                        System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            _errorHandler = new NorneZa.ErrorHandler(_logger, App.Settings.ApplicationName, version);

        }
    }

    class LogCompress
    {
        /// <summary>
        /// Rotates numbered logs in the program's log folder. Existing .gz archives are first
        /// shifted up one number per pass. Plain numbered logs are then gzipped into the freed
        /// slots, or deleted if their number is above maxNo. Example with maxNo 3, logs .log.1 and
        /// .log.2, and archives .1.gz to .3.gz: two passes delete the old .3 and .2 archives and
        /// leave the old .1 as .3.gz, then .log.1 and .log.2 become .1.gz and .2.gz.
        /// </summary>
        public static void CompressAndCleanup(int maxNo, string progName)
        {
            DateTime dtstart = DateTime.Now;
            // The folder InitLogging writes the log to.
            String dirname = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Obrotia\\" + progName + "\\log\\";
            string logname = progName + ".log.";
            var logDir = new DirectoryInfo(dirname);
            // Stays -1 when the folder is missing or holds no numbered log. The return below then
            // skips all the work, including the second GetFiles call, which needs the folder to
            // exist.
            int maxExisting = -1;
            if(logDir.Exists) {
                foreach(var fi in logDir.GetFiles()) {

                    if(fi.Name.StartsWith(logname) && !fi.Name.EndsWith(".gz")) {

                        // *.log.(number)
                        try
                        {

                            // Only the final character is parsed, so the number is read as a
                            // single digit. A name whose last character is not a digit throws here
                            // and is skipped.
                            int value = int.Parse(fi.Name.Substring(fi.Name.Length - 1, 1));

                            if(value > maxExisting)
                                maxExisting = value;

                        }

                        catch(Exception) { }

                    }
                }
            }

            // With no numbered log above 0 there is nothing to rotate.
            if(maxExisting < 1)
                return;

            // One shift pass for each number up to the highest numbered log, which frees slots 1
            // to maxExisting for the new archives. Within a pass, n runs from the top down, so
            // every move targets a number that was already emptied.
            for(int i = 0; i < maxExisting; i++) {

                for(int n = maxNo; n > 0; n--) {
                    try
                    {
                        FileInfo f = new FileInfo(dirname + progName + ".log." + n + ".gz");
                        if(f.Exists) {

                            // The top archive is deleted instead of shifted, so archives never go
                            // above maxNo.
                            if(n == maxNo)
                                f.Delete();
                            else
                                f.MoveTo(dirname + progName + ".log." + (n + 1) + ".gz");
                        }
                    }
                    catch(Exception) { }
                }
            }

            // A second scan of the same folder, made after the archives have moved.
            foreach(var fi in logDir.GetFiles()) {

                if(fi.Name.StartsWith(logname) && !fi.Name.EndsWith(".gz")) {

                    // *.log.(number)
                    try
                    {
                        int value = int.Parse(fi.Name.Substring(fi.Name.Length - 1, 1));
                        // Logs numbered above maxNo are deleted without archiving. The rest are
                        // compressed to the same name plus .gz, and the original is deleted only
                        // if Compress returns without throwing.
                        if(value > maxNo) {
                            fi.Delete();
                        }
                        else {
                            Compress(fi);
                            fi.Delete();
                        }

                    }
                    catch(Exception) { }

                }
            }
            TimeSpan ts = DateTime.Now - dtstart;
            // The elapsed time goes to the console only.
            Console.WriteLine("Compressed old log files in " + (int)ts.TotalMilliseconds + " milliseconds.");
        }
        /// <summary>
        /// Compress logfile
        /// </summary>
        /// <param name="fi"></param>
        public static void Compress(System.IO.FileInfo fi)
        {
            // Copies the plain log through a GZipStream into a new file named by appending .gz;
            // File.Create replaces any file already there. The nested using blocks dispose the
            // gzip stream before its output file, which writes out the remaining compressed data.
            using(System.IO.FileStream inFile = fi.OpenRead()) {
                using(System.IO.FileStream outFile = System.IO.File.Create(fi.FullName + ".gz")) {
                    using(System.IO.Compression.GZipStream Compress = new System.IO.Compression.GZipStream(outFile,
                            System.IO.Compression.CompressionMode.Compress)) {
                        inFile.CopyTo(Compress);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ties one search to a status panel. Three elements are created hidden and added to the panel.
    /// The search's StatusChanged and Finished events both reach update through the UI dispatcher,
    /// and one direct update sets the starting view.
    /// </summary>
    class SearchHelper
    {
        public SearchHelper(WashAndGo.Api.Search search, WashAndGo.Controls.Status output)
        {
            m_search = search;
            this.m_output = output;
            m_searchStatus = new WashAndGo.Controls.SearchStatus();
            m_intiBlock = new TextBlock();
            m_intiBlock.Text = App.Settings.GetTranslatedString("searchhelper.inti");
            m_intiBlock.Visibility = Visibility.Hidden;

            m_startButton = new Button();

            m_startButton.Content = new TextBlock();

            (m_startButton.Content as TextBlock).Text = App.Settings.GetTranslatedString("searchhelper.start.search");

            m_startButton.Click += m_startButton_Click;
            m_startButton.Visibility = Visibility.Hidden;

            m_searchStatus.Visibility = Visibility.Hidden;

            m_output.AddStatus(m_startButton);
            m_output.AddStatus(m_intiBlock);
            m_output.AddStatus(m_searchStatus);

            search.Started += search_Started;
            search.StatusChanged += search_StatusChanged;
            search.Finished += search_StatusChanged;
            // Called directly, which touches the controls created above on the thread running this
            // constructor.
            update();
        }

        void m_startButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the button first removes it before the search begins, so it cannot be clicked
            // a second time.
            m_startButton.Visibility = Visibility.Hidden;
            m_search.Start();
        }

        void search_Started(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets the view from the search's state. Before start, only the start button shows. After
        /// start, the initialization text shows until IsInitialized is true, then the detailed
        /// status. Counts use N0 in the current culture, e.g. 1234567 shows as 1,234,567 under an
        /// English culture.
        /// </summary>
        public void update()
        {

            if(m_search.Status == global::WashAndGo.Api.StatusTypes.NotStarted) {
                m_startButton.Visibility = Visibility.Visible;
                m_searchStatus.Visibility = Visibility.Hidden;
                m_output.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.None;

            } else {
                m_startButton.Visibility = Visibility.Hidden;

                if(m_search.IsInitialized) {
                    m_intiBlock.Visibility = Visibility.Hidden;
                    m_searchStatus.Visibility = Visibility.Visible;

                }
                else {
                    m_intiBlock.Visibility = Visibility.Visible;
                    m_searchStatus.Visibility = Visibility.Hidden;
                }
            }

            App.MainViewModel.RegistryTraces = m_search.NumberOfRegisryKeysToBeDeletedOrChanged.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
            App.MainViewModel.FileTraces = m_search.NumberOfFilesAndDirsToBeDeletedOrChanged.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
            // Any link of this chain may be null; CurrentAction then becomes null and is replaced
            // by INITIALIZE further down.
            App.MainViewModel.CurrentAction = m_search?.ActionPerformer?.NotificationMediator?._runningActions?.LastOrDefault();

            // Set CurrentDetailedAction
            if (!string.IsNullOrWhiteSpace(m_search.CurrentlyScannedApplicationName))
            {
                // The application name wins over the search location; when both are blank, the
                // previous detailed action stays on display.
                App.MainViewModel.CurrentDetailedAction = m_search.CurrentlyScannedApplicationName;
            }
            else
            if (!string.IsNullOrWhiteSpace(m_search.CurrentFilesystemOrRegistrySearchLocation))
            {
                App.MainViewModel.CurrentDetailedAction = m_search.CurrentFilesystemOrRegistrySearchLocation;
            }

            App.MainViewModel.FilesInDatabase = m_search.NumberOfFilesAndDirsSavedInTheDatabase;
            App.MainViewModel.TraceSize = m_search.SizeOfAllTracesThatWillBeDeletedPermanently.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);


            // Falls back to INITIALIZE while no action is running yet, so the view always
            // has a step to show.
            if (App.MainViewModel.CurrentAction == null)
                App.MainViewModel.CurrentAction = ActionStep.INITIALIZE;


            var detailstring = m_search.CurrentFilesystemOrRegistrySearchLocation;
            var currenttracesapp = m_search.CurrentlyScannedApplicationName;
            var nrFilesAndDirsandRegisKeysToBeDeletedOrChn = m_search.NumberOfFilesAndDirsAndRegisryKeysToBeDeletedOrChanged;
            var nrFilesAndDirsSavedInDb = m_search.NumberOfFilesAndDirsSavedInTheDatabase;
            var numbersoftraces = m_search.NumberOfTraces;

            m_searchStatus.CurrentApplication = m_search.CurrentlyScannedApplicationName;
            m_searchStatus.CheckedCount = m_search.NumberOfFilesAndDirsSavedInTheDatabase;
            m_searchStatus.Traces = m_search.NumberOfTraces.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
            m_searchStatus.Files = m_search.NumberOfFilesAndDirsToBeDeletedOrChanged.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
            m_searchStatus.RegistryEntries = m_search.NumberOfRegisryKeysToBeDeletedOrChanged.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
            m_searchStatus.Size = m_search.SizeOfAllTracesThatWillBeDeletedPermanently.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);

            // Finished sets progress to 100. Loading is set only when it is not already shown, so
            // repeated Processing updates do not assign it again.
            if(m_search.Status == global::WashAndGo.Api.StatusTypes.Finished) {
                m_output.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.Ready;
                m_output.Progress = 100;
                m_searchStatus.IsRunning = false;
            }
            else if(m_search.Status == global::WashAndGo.Api.StatusTypes.Processing && m_output.CurrentStatus != WashAndGo.Controls.Status.StatusTypes.Loading) {
                m_output.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.Loading;
                m_searchStatus.IsRunning = true;
            }
        }

        /// <summary>
        /// Handles both StatusChanged and Finished. Dispatcher.Invoke blocks the raising thread
        /// until update has run on the UI thread.
        /// </summary>
        void search_StatusChanged(object sender, EventArgs e)
        {
            m_output.Dispatcher.Invoke(new ThreadStart(() =>
            {
                update();
            }));
        }

        /// <summary>
        /// Setting this only changes which search update reads. The event handlers stay attached to
        /// the search passed to the constructor.
        /// </summary>
        internal global::WashAndGo.Api.Search Search {
            get { return m_search; }
            set { m_search = value; }
        }

        private WashAndGo.Controls.Status m_output;
        private WashAndGo.Controls.SearchStatus m_searchStatus;
        private TextBlock m_intiBlock;
        private global::WashAndGo.Api.Search m_search;
        private Button m_startButton;
    }

    /// <summary>
    /// Clas for decting if .NET is running as 32 or 64 bit app.
    /// </summary>
    class Assembly32Or64Checker
    {
        /// <summary>
        /// This method is responsible to replace the SQLite.Interop.dll that is contained within WashAndGo for the 32 bit and 64 bit OS, depending
        /// on the machine the setup is running on.
        /// By default the 32-bit DLL is put within the WashAndGo for development only (assures that a SQLite DLL is available). If the performBinaryCheckIfNeeded
        /// parameter is set true, the actual DLL is only replaced if the passed DLL has a different size. Performing thus a binary check is not needed if there
        /// is no SQLite dll because in this case the DLL will always be copied - but a binary check is needed at runtime in WashAndGo.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="performBinaryCheckIfNeeded"></param>
        public void ReplaceSqliteDllIfNeeded(string assemblyName, bool performBinaryCheckIfNeeded)
        {
            // Throws for an empty name as well as for null.
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentNullException("assemblyName");
            }
            string assemblyPath    = Path.Combine(System.Windows.Forms.Application.StartupPath, assemblyName);
            string assembly32Path  = Path.Combine(System.Windows.Forms.Application.StartupPath, ASSEMBLY32_SUBDIR, assemblyName);
            string assembly64Path  = Path.Combine(System.Windows.Forms.Application.StartupPath, ASSEMBLY64_SUBDIR, assemblyName);
            // The choice follows the bitness of the running process, not of the operating system;
            // a 32-bit process on 64-bit Windows uses Dll\x86.
            string targetAssemblyPath = Environment.Is64BitProcess ? assembly64Path : assembly32Path; 


            // Checks of the assembly is not existing. Can only be existing for 32-bi target platform (because its the only one that's versionized with WashAndGo):
            if (!File.Exists(targetAssemblyPath))
            {
                // Without a bitness-specific copy, the DLL beside the program is left as it is.
                return;
            }

            FileInfo fiTargetAssembly = new FileInfo(targetAssemblyPath);
            long     lengthTargetAssembly = fiTargetAssembly.Length;

            FileInfo fiOriginalAssembly = new FileInfo(assemblyPath);
            // A missing DLL beside the program gets Int64.MinValue, which no real file length
            // equals, so the copy always happens.
            long lengthOriginalAssembly = fiOriginalAssembly.Exists ? fiOriginalAssembly.Length : Int64.MinValue;

            // Compares the length. Copies the targetAssembly coresponding to the OS and overwrites the 'assemblyName' one.
            if (lengthTargetAssembly == lengthOriginalAssembly)
            {
                // Equal sizes alone count as identical unless the MD5 check is requested;
                // different sizes always lead to the copy.
                if (performBinaryCheckIfNeeded)
                {
                    if (FilesAreBinaryEqual(fiOriginalAssembly, fiTargetAssembly))
                    {
                        return; // not overwrite needed (binary copy).
                    }
                }
                else
                {
                    return; // not overwrite needed.
                }
            }


            // Overwrites the DLL in the startup folder with the chosen copy, or creates it there.
            fiTargetAssembly.CopyTo(fiOriginalAssembly.FullName, true);
        }

        /// <summary>
        /// Compares fiOriginal with fiToBeUsed by MD5 hash.
        /// </summary>
        /// <param name="fiOriginal"></param>
        /// <param name="fiToBeUsed"></param>
        /// <returns></returns>
        private static bool FilesAreBinaryEqual(FileInfo fiOriginal, FileInfo fiToBeUsed)
        {
            string hashValue1 = GetMd5HashFromFile(fiOriginal.FullName);
            string hashValue2 = GetMd5HashFromFile(fiToBeUsed.FullName);

            return hashValue1.Equals(hashValue2);
        }

        /// <summary>
        /// Returns MD5 hash string from the file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetMd5HashFromFile(string filename)
        {
            // Reads the whole file into memory and hashes it. The 16-byte digest becomes 32
            // lowercase hex characters, two per byte via x2, so two strings match only when the
            // digests match.
            using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                var hash = md5.ComputeHash(File.ReadAllBytes(filename));
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        // Subfolder within setup directory to find the proper SQLite dll for 32 or 64 bit.
        private const string ASSEMBLY32_SUBDIR = @"Dll\x86";
        private const string ASSEMBLY64_SUBDIR = @"Dll\x64";
    
    }

    public class Utils
    {
        public static void SystemRestart()
        {
            SystemStartShutDown("-f -r -t 5");
        }

        public static void SystemLogOff()
        {
            SystemStartShutDown("-l");
        }

        public static void SystemShut()
        {
            SystemStartShutDown("-f -s -t 5");
        }


        /// <summary>
        /// Runs shutdown through a hidden cmd /C. In the arguments, -f forces running applications
        /// to close, -r restarts, -s shuts down, -l logs off and -t 5 waits five seconds; log off
        /// is sent with no -f and no delay. Process.Start returns without waiting for the command.
        /// </summary>
        private static void SystemStartShutDown(string param)
        {
            var info = new ProcessStartInfo
            {
                FileName = "cmd",
                WindowStyle = ProcessWindowStyle.Hidden,
                Arguments = $"/C shutdown {param}"
            };
            Process.Start(info);
        }

    }
}
