/*
 * Sets up the application's process: settings defaults, crash reporting, single-instance start,
 * window creation and forced exit. The static constructor copies every string default from the
 * AntiBrowserSpy settings, either into the same-named property of Settings.Default or into
 * G.S_OtherSettings. Application_Startup hooks three unhandled-exception sources that all lead to
 * C.ReportBug. It then reads the command line, runs the single-instance check and builds the main
 * window. On exit the notification scheduler is disposed and ForceQuitNow releases the mutex and
 * kills the process half a second later from a pool thread.
 */
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;
using System;
using System.Configuration;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AbGui;
using AbSettings.Properties;
using AntiBrowserSpyLibrary.Manager;
using AntiBrowserSpyLibrary.Utils;
using BrowserMask.View;
using Application = System.Windows.Application;

namespace BrowserMask
{
    public partial class App
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so the span logged in
        /// Application_Startup also covers the settings copy below.
        /// </summary>
        public static DateTime StartupTime = DateTime.Now;
        private static Mutex s_mutex;

        /// <summary>
        /// Only string-typed settings are copied. A setting whose name matches a property of
        /// Settings has its raw default assigned through reflection; any other goes into
        /// G.S_OtherSettings. Only a NullReferenceException is caught and logged; any other
        /// exception leaves the static constructor and surfaces as a TypeInitializationException.
        /// </summary>
        static App()
        {
            try
            {
                foreach (SettingsProperty setting in AntiBrowserSpy.Properties.Settings.Default.Properties)
                {
                    if (setting.PropertyType == typeof(string))
                    {
                        if (typeof(Settings).GetProperty(setting.Name) != null)
                        {
                            typeof(Settings).GetProperty(setting.Name).SetValue(Settings.Default, setting.DefaultValue, null);
                        }
                        else
                        {
                            G.S_OtherSettings.Add(setting.Name, setting.DefaultValue as string);
                        }
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                G.log("Something is WRONG. Do you have the project AbCore.AbSettings referenced in your project?");
                G.log(ex.Message);
                G.log(ex.StackTrace);
            }

        }

        public static App Instance { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Instance = this;

            // All three handlers forward to C.ReportBug: one for exceptions on any thread of the
            // domain, one for the WPF dispatcher and one for Windows Forms message loops.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;

            G.log("Static initialization took: " + (DateTime.Now - StartupTime).TotalMilliseconds + "ms");

            var arguments = e.Args;
            var autoStart = false;
            // Arguments are honoured only when there is exactly one; any other count starts
            // normally. "-disable" turns off the user-agent changes and shuts down without the
            // single-instance check, while "-start" and "-exit" go through the check first.
            if (arguments.Length == 1) // behalte diese ifs so, dass es klar bei leich erkennbar ist, welche argumente es gibt
            {
                if (arguments[0].Equals("-disable"))
                {
                    DisableUserAgentChanges();
                    ShutDownBrowserMask();
                    return;
                }
                else
                {
                    CheckMutex();
                    if (arguments[0].Equals("-start"))
                    {
                        autoStart = true;
                    }
                    if (arguments[0].Equals("-exit"))
                    {
                        ShutDownBrowserMask();
                        return;
                    }
                }
            }
            else
            {
                CheckMutex();
            }

            // The window is built on every path that gets here, and its constructor creates the
            // tray icon, but the window is shown only for "-start". Otherwise the app runs with
            // just the hidden window and its tray icon.
            var mainWindow = new MainWindow { ShowInTaskbar = true };

            if (autoStart)
            {
                mainWindow.Show();
            }

        }

        private void CheckMutex()
        {
            WpfSingleInstance.Make(StaticVariables.ApplicationMutexName, this);
        }

        /// <summary>
        /// C.N reads NotificationScheduler.Instance on each access, so the null check is made
        /// against whatever that property returns at this moment.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (C.N != null)
            {
                C.N.Dispose();
            }
            ForceQuitNow();
        }

        /// <summary>
        /// The tray icon is hidden and disposed before Shutdown so it does not stay in the
        /// notification area. The cast assumes the application's main window is the View
        /// MainWindow. On the "-disable" path no window exists yet, so only Shutdown runs.
        /// </summary>
        private void ShutDownBrowserMask()
        {
            if (MainWindow != null)
            {
                var window = (MainWindow) MainWindow;
                var contextMenu = window.TaskbarIcon.ContextMenu;
                if (contextMenu != null)
                    contextMenu.Visibility = Visibility.Hidden;
                window.TaskbarIcon.Visibility = Visibility.Hidden;
                window.TaskbarIcon.Dispose();
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Each browser gets its own try block, so a failure for one, for example Chrome, is logged
        /// and the remaining three are still attempted.
        /// </summary>
        public static void DisableUserAgentChanges()
        {
            try
            {
                SettingManager.SetUserAgentSetting(BrowserType.Chrome, false);
            }
            catch (Exception ex)
            {
                G.log(ex);
            }
            try
            {
                SettingManager.SetUserAgentSetting(BrowserType.Firefox, false);
            }
            catch (Exception ex)
            {
                G.log(ex);
            }
            try
            {
                SettingManager.SetUserAgentSetting(BrowserType.InternetExplorer, false);
            }
            catch (Exception ex)
            {
                G.log(ex);
            }
            try
            {
                SettingManager.SetUserAgentSetting(BrowserType.Opera, false);
            }
            catch (Exception ex)
            {
                G.log(ex);
            }
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps WPF from ending the app. The two-second sleep
            // blocks the UI thread before the report is made.
            e.Handled = true;
            Thread.Sleep(2000);
            C.ReportBug(e.Exception);
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            C.ReportBug(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            C.ReportBug((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Does nothing while s_mutex is null. Any exception from releasing is swallowed, so
        /// calling this from the exit path and from C.ReportBug cannot throw.
        /// </summary>
        internal static void ReleaseMyMutex()
        {
            try
            {
                if(s_mutex != null)
                    s_mutex.ReleaseMutex();
            }
            catch
            { }
        }

        /// <summary>
        /// The process is killed 500 ms later on a thread-pool thread, so this method and the Exit
        /// handler can return first. Any exception while hiding or disposing the scheduler is
        /// swallowed, and the kill is then never queued.
        /// </summary>
        private void ForceQuitNow()
        {
            ReleaseMyMutex();
            G.log("Exit");

            try
            {
                if (C.N != null)
                {
                    C.N.Visibility = Visibility.Hidden;
                    C.N.Dispose();
                }
                ThreadPool.QueueUserWorkItem(x=>
                {
                    Thread.Sleep(500);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                });
            }
            catch
            { }
        }
    }
}
