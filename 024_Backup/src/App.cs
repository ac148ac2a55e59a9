/*
 * Starts the backup application and holds the services the rest of it shares. On startup it
 * creates the main window, and a splash screen when needed, logs details of the environment and
 * hooks the three unhandled-exception events. It then ensures the RpcSs service is running and
 * takes a named mutex; a second process that finds the mutex already exists brings the first one's
 * window forward and shuts down. Once it holds the mutex it loads the job list from a file under
 * local application data and saves it again each time a job finishes. The scheduler is switched on
 * last, because it enumerates that list at once. The static members also serve other code: the bug
 * reporter, update checks and the password callback that Indexer invokes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AbBugReporter;
using AbCommons.Enums;
using AbCommons.Helper;
using Backup.Api;
using Backup.View.Windows;
using Environment = System.Environment;

namespace Backup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Selects the window title and the bug-report and update data, and decides whether
        /// MainWindow runs its registration and purchase checks; any value other than FULL triggers
        /// registration.
        /// </summary>
        public static LicenseTypeEnum LicenseType = LicenseTypeEnum.FULL;
        /// <summary>
        /// Name of the system-wide mutex created in Application_Startup; while any process holds a
        /// handle to it, a new instance gets createdNew false and exits.
        /// </summary>
        static readonly string MUTEXNAME = "Obrotia.Backup";
        public static readonly bool UseShadowCopys = true;
        /// <summary>
        /// SetForegroundWindow() looks up top-level windows by these exact strings, so they must
        /// match the titles MainWindow assigns.
        /// </summary>
        public static readonly string APPLICALTION_NAME = "Obrotia Backup 2017";

        public static readonly string APPLICALTION_NAME_FULL = "Obrotia Backup 2017 Pro";

        [DllImport("user32", SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hwnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Version 7.0.0 is reported to the startup log as year 2010 + 7 = 2017, and to the bug
        /// reporter and update check as the float 7.0 built from "7.0".
        /// </summary>
        public static Version GetVersion() { return new Version(7,0,0); }

        public static bool SetForegroundWindow(Window window) { return SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(window).Handle); }
        /// <summary>
        /// Tries the full-license title first and then the basic one; if neither window exists,
        /// FindWindow returns IntPtr.Zero and that handle is passed on unchanged.
        /// </summary>
        public static bool SetForegroundWindow() {
            var ptr = FindWindow(null, APPLICALTION_NAME_FULL);  
            if (ptr == IntPtr.Zero)
            {
                ptr = FindWindow(null, APPLICALTION_NAME);
            }

            return SetForegroundWindow(ptr);
        }

        private static BugReportManager s_bugReporter = null;

        private static Mutex s_mutex;

        /// <summary>
        /// Created lazily on first access. "Major.Minor" is parsed with the invariant culture, so
        /// "7.0" gives 7.0 even under a locale that uses a comma as decimal separator.
        /// </summary>
        public static BugReportManager BugReporter
        {
            get
            {
                if (s_bugReporter == null)
                { 
                    Assembly curAssem = Assembly.GetExecutingAssembly();
                    float version = float.Parse(GetVersion().Major + "." + GetVersion().Minor, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

                    s_bugReporter= new BugReportManager(curAssem.GetName().Name, version, LicenseType, Settings.SettingsKeeper, false);
                }

                return s_bugReporter;
            }
        }

        /// <summary>
        /// The returned path ends in a backslash, so a file name can be appended directly.
        /// </summary>
        public static string GetLocalAppDataPath()
        {
            return String.Format(@"{0}\Obrotia\ObrotiaBackup\", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        }

        /// <summary>
        /// Assigned once in Application_Startup; the crypto loader returns an empty list for a
        /// missing or unreadable file, so this stays null only if that call throws.
        /// </summary>
        internal static MyList<BackupJob> Jobs { get; set; }

        /// <summary>
        /// Unlike GetLocalAppDataPath, this folder depends on Settings.ApplicationName; both
        /// loaders read this file and both savers write it.
        /// </summary>
        private static string JobsFile { get { return String.Format(@"{0}\Obrotia\{1}\Jobs", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Settings.ApplicationName); } }

        public static Language CurrentLanguage { get; private set; }
         
        /// <summary>
        /// The splash screen appears unless "-minimized" is the only argument: no arguments gives a
        /// splash, "-minimized" gives none, and two arguments of any kind also give none.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            _mainWindow = new MainWindow();
            _mainWindow.Loaded += MainWindowOnLoaded;
            if (e.Args.Length == 0 || (e.Args.Length == 1 && e.Args[0] != "-minimized"))
            {
                _splashScreenWindow = new SplashScreenWindow();
                _splashScreenWindow.Show();
            }

            // Must run before the Log.Logger calls below.
            Log.InitLogging(typeof(App));

            Assembly curAssem = Assembly.GetExecutingAssembly();
            int year = 2010 + GetVersion().Major;
            Log.Logger.Error(String.Format("Lang: {0} App: {1} Version: {2} LicenseType: {3} Pointer size: {4}", Settings.Language, Settings.ApplicationName, year + " (" + GetVersion().ToString() + ")", LicenseType, IntPtr.Size));
            Log.Logger.Error(String.Format("Working directory: {0}", Directory.GetCurrentDirectory()));
            Log.Logger.Error(string.Format("OS: {0}", Environment.OSVersion.ToString()));
            // Each privilege probe has its own try block, so one failing query neither skips the
            // others nor stops startup.
            try
            {
                Log.Logger.Error(string.Format("Run as admin: {0}", AdminPrivilegesAndElevationStatus.IsRunAsAdmin()));
            }
            catch { }
            try
            {
                Log.Logger.Error(string.Format("User is in admin group: {0}", AdminPrivilegesAndElevationStatus.IsUserInAdminGroup()));
            }
            catch { }
            try
            {
                Log.Logger.Error(string.Format("Is process elevated: {0}", AdminPrivilegesAndElevationStatus.IsProcessElevated()));
            }
            catch { }
            try
            {
                Log.Logger.Error(string.Format("Process integrity level: {0}", AdminPrivilegesAndElevationStatus.GetProcessIntegrityLevel()));
            }
            catch { }

            // Routes the disk-detection library's messages into this application's log.
            DeviceNotificationService.LogicalDisk.setLog(message =>
            {
                Log.Logger.Info(message);
            });
           
            // From here on, an unhandled exception on any thread, on the WPF dispatcher or in a
            // Windows Forms message loop is logged, reported and ends the process.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;

            // FindResource throws if App.xaml has no resource with the key "static_language".
            CurrentLanguage = (Language)FindResource("static_language");
            // Indexer calls this delegate when a backup file needs a password.
            Indexer.PasswordRequest = PasswordRequest;


            // Set explicitly so Application.Current.MainWindow refers to this window even when it
            // is never shown during startup.
            Current.MainWindow = _mainWindow;
            // With the single argument "-minimized", the window starts minimized and startup
            // continues as normal.
            if (e.Args.Length == 1 && e.Args[0] == "-minimized")
            {
                _mainWindow.WindowState = WindowState.Minimized;
            }
            else
            {
                Log.Logger.Error("Mode: Normal");
            }

            // Fix RPC Issue
            try
            {
                // First throws when no RpcSs service exists, and WaitForStatus throws after 30
                // seconds; in either case, as with missing rights, the error is logged and startup
                // goes on.
                var services = ServiceController.GetServices();
                var rpc = services.First(p => p.ServiceName.Equals("RpcSs"));
                if(rpc != null && rpc.Status != ServiceControllerStatus.Running)
                {
                    rpc.Start();
                    rpc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch(Exception error)
            {
                Log.Logger.Error("RPC-Error", error);
            }

            
            bool createdNew;
            // With initiallyOwned true, this process owns the mutex only when createdNew is true;
            // otherwise the running instance is activated and the return stops the rest of
            // startup, since Shutdown does not end this method.
            Mutex mutex = new Mutex(true, MUTEXNAME, out createdNew);
            if (!createdNew)
            {
                App.SetForegroundWindow();
                Current.Shutdown();
                return;
            }
            // Kept in a static field so ReleaseMyMutex can reach it on exit or on a crash.
            s_mutex = mutex;
            // Fix 32 Bit
            string sqlitX64 = AppDomain.CurrentDomain.BaseDirectory + "\\System.Data.SQLite.x86.DLL";
             string sqlitX86 = AppDomain.CurrentDomain.BaseDirectory + "\\System.Data.SQLite.DLL";

            if (IntPtr.Size == 4 && File.Exists(sqlitX64))
            {
                File.Delete(sqlitX86);

                System.Threading.Thread.Sleep(3000);

                File.Move(sqlitX64, sqlitX86);
                System.Threading.Thread.Sleep(1000);
            }

            // load jobs
            try
            {
                // Errors are ignored here; Jobs then keeps its previous value, which is null at
                // first start.
                Jobs = loadJobsCrypto();
            }
            catch { }
            // A run changes its job's last run and error, which the job file keeps.
            BackupJob.JobDone += (c, d) => SaveJobs();



            // The same test as for the splash screen: when it fails, the window exists but is not
            // shown here.
            if (e.Args.Length == 0 || (e.Args.Length == 1 && e.Args[0] != "-minimized"))
            {
                _mainWindow.Show();
            }

            // Turning the scheduler on runs check() over App.Jobs at once, so it must follow the
            // job load.
            Worker.IsRunning = true;
        }

        /// <summary>
        /// Null when startup skipped the splash screen; MainWindowOnLoaded closes it once the main
        /// window has loaded.
        /// </summary>
        SplashScreenWindow _splashScreenWindow;
        MainWindow _mainWindow;

        private void MainWindowOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_splashScreenWindow != null) _splashScreenWindow.Close(); 
        }

        /// <summary>
        /// The exception is marked handled and the mutex released, then the report is shown and the
        /// process killed after it returns, so Application_Exit never runs on this path.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Logger.Error("Dispatcher_UnhandledException: ", e.Exception);
            e.Handled = true;
            ReleaseMyMutex();
            App.BugReporter.Show(e.Exception);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Log.Logger.Error("Application_ThreadException: ", e.Exception);
            ReleaseMyMutex();
            App.BugReporter.Show(e.Exception);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log.Logger.Error("CurrentDomain_UnhandledException: ", e.ExceptionObject as Exception);
            ReleaseMyMutex();
            App.BugReporter.Show(e.ExceptionObject as Exception);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
         }

        /// <summary>
        /// ReleaseMutex throws unless the calling thread owns the mutex, for example when called
        /// from a background thread; that error, like any other here, is ignored.
        /// </summary>
        static void ReleaseMyMutex()
        {
            try
            {
                if (s_mutex != null) s_mutex.ReleaseMutex();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Plain-text loader: a missing file gives an empty list, and deserialization errors reach
        /// the caller.
        /// </summary>
        private static MyList<BackupJob> loadJobs()
        {
            if (!File.Exists(JobsFile)) return new MyList<BackupJob>();
            return new MyList<BackupJob>((BackupJob[])SerializationHelper.Deserialize(typeof(BackupJob[]), File.ReadAllText(JobsFile)));
        }

        /// <summary>
        /// The file is copied into memory in 1 KB reads, decrypted, decoded as UTF-8 and
        /// deserialized, and blank content gives an empty list. If reading, decrypting or
        /// deserializing fails, the file is read again as plain text, as saveJobs writes it. If
        /// that also fails, the result is an empty list, so a corrupt file never makes this throw.
        /// </summary>
        private static MyList<BackupJob> loadJobsCrypto()
        {
            if (!File.Exists(JobsFile)) return new MyList<BackupJob>();
            MyList<BackupJob> ml;

            try
            {
                AESCrypter aes = new AESCrypter(null);
                var content = default(string);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (FileStream stream = File.OpenRead(JobsFile))
                    {
                        // The loop ends after a read returns 0; writing that zero-length chunk
                        // adds nothing to the stream.
                        int count = 0;
                        do
                        {
                            byte[] buf = new byte[1024];
                            count = stream.Read(buf, 0, buf.Length);
                            ms.Write(buf, 0, count);
                        }
                        while (count > 0);
                    }
                    content = Encoding.UTF8.GetString(aes.Decrypt(ms.ToArray()));
                }
                ml = string.IsNullOrWhiteSpace(content) ? new MyList<BackupJob>() : new MyList<BackupJob>((BackupJob[])SerializationHelper.Deserialize(typeof(BackupJob[]), content));
            }
            catch
            {
                try
                {
                    ml = new MyList<BackupJob>((BackupJob[])SerializationHelper.Deserialize(typeof(BackupJob[]), File.ReadAllText(JobsFile)));
                }
                catch
                {
                    ml = new MyList<BackupJob>();
                }
            }
            return ml;
        }


        public static void SaveJobs()
        {
            // Where the crypter can't be made (its key is not at hand), the list is written as plain
            // XML, which loadJobsCrypto reads back when decryption fails.
            Action save = saveJobsCrypto;
            try
            {
                new AESCrypter(null).Dispose();
            }
            catch (Exception)
            {
                save = saveJobs;
            }
            Exception error = null;
            // Up to ten attempts about one second apart; the first success stops the loop, and
            // after the tenth failure the last exception is thrown to the caller.
            for (int x = 0; x < 10; x++)
            {
                try
                {
                    save();
                    error = null;
                }
                catch (Exception e)
                {
                    error = e;
                    Thread.Sleep(1000);
                    continue;
                }

                break;
            }

            if (error != null) throw error;
        }


        public static void saveJobsCrypto()
        {
            // The folder is created on first save; the old file is deleted and recreated, then
            // filled with the encrypted UTF-8 bytes of the serialized job array.
            Directory.CreateDirectory(Path.GetDirectoryName(JobsFile));

            AESCrypter aes = new AESCrypter(null);
            File.Delete(JobsFile);
            using (FileStream stream = File.Create(JobsFile))
            {
                var data = SerializationHelper.Serialize(Jobs.ToArray());
                var buf = aes.Encrypt(Encoding.UTF8.GetBytes(data));
                stream.Write(buf, 0, buf.Length);
            }

            // Autostart is on when any job has an interval other than None; for example one
            // Detection job and one None job turn it on.
            Settings.Autostart = Jobs.Where(item => item.Interval != Backup.View.Views.IntervalTypes.None).Count() > 0;


        }
        /// <summary>
        /// Writes the same serialized array without encryption, then updates Autostart by the same
        /// rule.
        /// </summary>
        public static void saveJobs()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(JobsFile));
            File.WriteAllText(JobsFile, SerializationHelper.Serialize(Jobs.ToArray()));
            Settings.Autostart = Jobs.Where(item => item.Interval != Backup.View.Views.IntervalTypes.None).Count() > 0;
        }

        /// <summary>
        /// Jobs are disposed one by one, ignoring errors, before the mutex is released; the final
        /// Kill ends the process at once instead of waiting for other threads to finish.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Log.Logger.Info("Dispose jobs...");
            if (Jobs != null)
            {
                foreach (var job in Jobs)
                {
                    try
                    {
                        job.Dispose();
                    }
                    catch { }
                }
            }

            ReleaseMyMutex();
            Log.Logger.Info("Exit");

            try
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch { }
        }

        /// <summary>
        /// True while a check is in progress; a call made during that time skips the download and
        /// returns true.
        /// </summary>
        private static bool checkingUpdates = false;

        /// <summary>
        /// Returns true when an update was found or another check is in progress; it returns false
        /// when checks are off and not forced, when nothing was found or when the download failed.
        /// The prompt runs through Dispatcher.Invoke, so a background caller waits until the user
        /// answers it.
        /// </summary>
        public static bool CheckForUpdates(bool force = false)
        {
            bool hasUpdate = false;

            if (force || Settings.UPDATECHECK)
            {
                if (!checkingUpdates)
                {
                    checkingUpdates = true;
                    Assembly curAssem = Assembly.GetExecutingAssembly();
                    float version = float.Parse(GetVersion().Major + "." + GetVersion().Minor, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

                    
                
                    try
                    {
                        var applicationName = curAssem.GetName().Name;

                        var muc = new VelroRix.ManualUpdateCheck(applicationName, version, LicenseType, Settings.Language, Settings.SettingsKeeper);
                        muc.DownloadUpdateInfo();
                        if (muc.HasMajorUpdate() || muc.HasSettingsUpdate())
                        {
                            hasUpdate = true;
                            Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                            {
                                try
                                {
                                    if (MessageBox.Show(Settings.Language.GetEntry("msg.update.now"), "Obrotia Backup", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        var dlg = new VelroRix.GUI.GuiBasedUpdateCheck(muc, Settings.Language);
                                        dlg.ShowDialog();
                                    } 
                                }
                                catch (Exception e2)
                                {
                                    MessageBox.Show(e2.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }));
                        }

                        // Reset on both the success and failure paths so later calls can check
                        // again.
                        checkingUpdates = false;
                    }
                    catch (System.Exception)
                    {
                        checkingUpdates = false;
                    }
                }
                else
                {
                    hasUpdate = true;
                }
            }

            return hasUpdate;
        }

        /// <summary>
        /// On the first attempt (tryCount 0) a password stored in Settings is returned without
        /// asking. Any call with tryCount 1 or more, or without a stored password, shows a modal
        /// dialog on the UI thread and blocks the calling thread until it closes.
        /// </summary>
        public static string PasswordRequest(object sender, string filename, out bool cancel, int tryCount, Exception e)
        {
            Log.Logger.Error(string.Format("PasswordRequest(File: {0} Count: {1})", filename, tryCount), e);

            string password = string.Empty;

            if (Settings.HasPassword(filename) && tryCount < 1)
            {
                password = Settings.GetPassword(filename);
                cancel = false;
            }
            else
            {
                PasswordRequestViewer viewer = null;
                bool aborted = true;
                Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    viewer = new PasswordRequestViewer();
                    viewer.SetBackupFile(filename);

                    // ShowDialog returns false when the dialog closes without confirmation, which
                    // sets cancel to true; the password is whatever the viewer holds at that
                    // point.
                    aborted = !viewer.ShowDialog().Value;

                }));
                cancel = aborted;
                password = viewer.Password;
            }

            return password;
        }
    }
}
