/*
 * Runs a WPF process with a tray icon that starts six watchers over browser homepages, search
 * providers and shortcuts and keeps them running until exit. The constructor copies string setting
 * defaults into AbSettings before startup code runs. Application_Startup then parses arguments,
 * sets up logging and three unhandled-exception hooks, and either deletes the matching tasks and
 * shuts down on /uninstall, or goes on through WpfSingleInstance.Make, InitApp, the tray icon and
 * StartWatcher, in that order. The Exit handler and the close command both end in ForceQuitNow,
 * which stops the same watcher list and then queues a kill of the process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AbGui;
using AbCommons.Commands;
using AbCommons.Collections;
using AbSettings;
using AbSettings.Properties;
using ToolbarTerminator;
using TTCommons.Utils;
using Timer = System.Threading.Timer;
using TTBackgroundGuard.Watcher;
using AbSettingsKeeper;
using H.NotifyIcon;

namespace TTBackgroundGuard
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// the task name when setup starts.
        /// Needed to delete the task.
        /// </summary>
        private const string _taskName = "Toolbar Terminator Background Guard";

        public static App Instance { get; private set; }

        /// <summary>
        /// for debbuging :)
        /// </summary>
        public static DateTime StartupTime = DateTime.Now;

        /// <summary>
        /// to pass multiple comandline args to the updater and still have BackgroundGuard being started
        /// </summary>
        public static Dictionary<string, string> CommandLineParameters;


        /// <summary>
        /// Filled once by AddWatcher and walked by both StartWatcher and StopWatcher, so Stop
        /// reaches every watcher that was created, including ones whose Start returned early.
        /// </summary>
        List<IGenericWatcher> _watcherList = new List<IGenericWatcher>();

        /// <summary>
        /// Copies each string-typed default from ToolbarTerminator's settings onto the AbSettings
        /// property of the same name via reflection; names with no matching property go into
        /// G.S_OtherSettings instead, and non-string settings are skipped.
        /// </summary>
        public App() : base()
        {
            try
            {
                foreach (SettingsProperty prop in ToolbarTerminator.Properties.Settings.Default.Properties)
                {
                    if (prop.PropertyType != typeof(string)) continue;

                    var type = typeof(AbSettings.Properties.Settings);
                    if (type.GetProperty(prop.Name) != null)
                    {
                        var propertyInfo = typeof(AbSettings.Properties.Settings).GetProperty(prop.Name);
                        propertyInfo.SetValue(AbSettings.Properties.Settings.Default, prop.DefaultValue, null);
                    }
                    else
                    {
                        G.S_OtherSettings.Add(prop.Name, prop.DefaultValue as string);
                    }
                }
                // Reached only if the loop finishes; a NullReferenceException part way through
                // leaves the license type unset, and any other exception type escapes the
                // constructor.
                G.LicenseType = AbCommons.Enums.LicenseTypeEnum.Freeware;
            }
            catch (NullReferenceException exception)
            {
                G.log("Something is WRONG. Do you have the project AbCore.AbSettings referenced in your project?");
                G.log(exception.Message);
                G.log(exception.StackTrace);
            }
        }

        public static string MUTEXNAME
        {
            get
            {
                // Example: with G.S.AppName "App1" this gives "Obrotia.App1.BackgroundGuard", the
                // name passed to WpfSingleInstance.Make.
                return "Obrotia." + G.S.AppName + ".BackgroundGuard";
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // parse parameters:
            CommandLineParameters = DictionaryHelper.CommandLineArgsToDictionary(e.Args, new List<string>
                                                                                             {
                                                                                                "expectedKeyValueKeyName1",
                                                                                                "anotherExpectedKey",
                                                                                             });
            Instance = this;

            // Creating the language resource makes its texts known to G.Language.
            App.Current.FindResource("static_language");
            G.log("TTBG Logging initialized!");
            // Points the appender named RollingFileAppender at TTBackgroundGuard_logfile.log under
            // G.GetAppDataPath().
            Log.ChangeLogFileName("RollingFileAppender", Path.Combine(G.GetAppDataPath(), "TTBackgroundGuard_logfile.log"));
            Log.Logger.Info("Logging initialized!");

            // GLOBAL UNHANDLED EXCEPTION HANDLER
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // These hooks are registered before the uninstall branch, so an exception while
            // deleting the task also reaches C.ReportBug.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;

            if (CommandLineParameters.ContainsKey("/uninstall"))
            {
                // On uninstall the task is removed and shutdown is requested, and the startup
                // steps below are skipped.
                TaskHelper.DeleteTaskStartingWith(_taskName);
                Application.Current.Shutdown();
                return;
            }
            
            WpfSingleInstance.Make(App.MUTEXNAME, this);
            // Milliseconds is only the millisecond part of the elapsed TimeSpan (0 to 999), so
            // 1.25 s since StartupTime prints as 250.
            G.log("Static initialization took: " + (DateTime.Now - StartupTime).Milliseconds + "ms");

            // The value -1 takes the branch that reports no info provider; any other value is
            // printed as it is.
            if (G.U.InfoVersion == -1)
                G.log("No updateableinfoprovider as info.plist given");
            else
                G.log("InfoVersion = " + G.U.InfoVersion);
                
            // InitApp throws when AppName or AppVersion is empty, and then the tray icon and
            // watchers are never started.
            InitApp();
            var notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
            // A tray icon kept as a resource is only created when asked to.
            notifyIcon.ForceCreate(false);
            StartWatcher();
        }

        /// <summary>
        /// Setting Handled keeps WPF from ending the application for this exception; the report
        /// follows a two-second sleep that blocks the UI thread meanwhile.
        /// </summary>
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            System.Threading.Thread.Sleep(2000);
            C.ReportBug(e.Exception);
        }

        void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            C.ReportBug(e.Exception);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            C.ReportBug((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// should be the first thing to do...
        /// </summary>
        private void StartWatcher()
        {
            // AddWatcher appends, so a second call here would build and start a second set of six
            // watchers; each Start returns early on its own when its browser or folder is missing.
            AddWatcher();
            foreach (var watcher in _watcherList)
            {
                watcher.Start();
            }
        }

        private void AddWatcher()
        {
            _watcherList.Add(new ShortcutWatcher());
            _watcherList.Add(new FirefoxHomepageWatcher());
            _watcherList.Add(new IeHomepageWatcher());
            _watcherList.Add(new ChromeHomepageWatcher());
            _watcherList.Add(new FirefoxSearchProviderWatcher());
            _watcherList.Add(new IeSearchProviderWatcher());
        }

        private void StopWatcher()
        {
            // Every watcher gets Stop, including those whose Start returned early; their Stop
            // methods either return at a check or disable an empty list in that case.
            foreach (var watcher in _watcherList)
            {
                watcher.Stop();
            }
        }

        /// <summary>
        /// AppName and AppVersion must be non-empty or an ApplicationException is thrown; an empty
        /// ApplicationTitle or UpdateAppName takes AppName's value.
        /// </summary>
        public void InitApp()
        {
            G.log(AbSettings.G.Language.GetEntry("AbCore.VelroRix.MessageConnect"));
            if (String.IsNullOrEmpty(G.S.AppName))
            {
                throw new ApplicationException("Settings.AppName may not be empty");
            }

            if (String.IsNullOrEmpty(G.S.AppVersion))
            {
                throw new ApplicationException("Settings.AppVersion may not be empty");
            }

            // Example: AppName "App1" with no title set leaves ApplicationTitle as "App1".
            if (String.IsNullOrEmpty(G.S.ApplicationTitle))
            {
                G.S.ApplicationTitle = G.S.AppName;
            }

            if (String.IsNullOrEmpty(G.S.UpdateAppName))
            {
                G.S.UpdateAppName = G.S.AppName;
            }

            G.log("Logging initialize");
        }

        #region "Commands"
        ICommand _closeCommand;
        /// <summary>
        /// Created on the first get and cached in _closeCommand, so every get returns the same
        /// instance; executing it goes straight to ForceQuitNow without calling Shutdown.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    return _closeCommand = new RelayCommand(o =>
                    {
                        ForceQuitNow();
                    });
                else
                    return _closeCommand;
            }
        }

        ICommand _openMainWindow;
        public ICommand OpenMainWindow
        {
            get
            {
                if (_openMainWindow == null)
                    return _openMainWindow = new RelayCommand(o =>
                    {
                        // Starts AppName plus ".exe" from the app directory, for example App1.exe
                        // for AppName "App1".
                        ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(G.GetAppDirectory(), G.S.AppName + ".exe"));
                        Process.Start(psi);
                    });
                else
                    return _openMainWindow;
            }
        }

        ICommand _resetCommand;

        public ICommand ResetNotifications
        {
            get
            {
                if (_resetCommand == null)
                    return _resetCommand = new RelayCommand(o =>
                    {
                        // Collects every entry whose key begins with "IgnoreNotification.TTBG."
                        // first, then removes each one by its key.
                        var entries = G.Sk.GetEntriesThatStartWith("IgnoreNotification.TTBG.");
                        foreach (SettingEntry entry in entries)
                        {
                            G.Sk.RemoveEntry(entry.Key);
                        }
                    });
                else
                    return _resetCommand;
            }
        }
        #endregion

        #region "Event handler"

        /// <summary>
        /// Exit also runs ForceQuitNow, so the watchers are stopped and the delayed kill is queued
        /// on a normal shutdown too.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ForceQuitNow();
        }

        private void ForceQuitNow()
        {
            // The watchers are stopped outside the try, so they are disabled even if disposing C.N
            // fails.
            StopWatcher();
            G.log("Exit " + G.S.AppName);
            // The empty catch swallows any failure here; if Dispose throws, the delayed kill is
            // never queued.
            try
            {
                if (C.N != null)
                {
                    C.N.Visibility = System.Windows.Visibility.Collapsed;
                    C.N.Dispose();
                }
                // Kills the process after half a second,
                // since a normal exit sometimes hangs.
                ThreadPool.QueueUserWorkItem(param0 =>
                {
                    Thread.Sleep(500);
                    Process.GetCurrentProcess().Kill();
                });
            }
            catch { }
        }
        #endregion
    }
}
