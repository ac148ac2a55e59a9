/*
 * Main window of the application, which keeps running in the tray. Closing it only hides it unless
 * a close is forced by a failed registration or purchase check or by the tray menu's close item.
 * The constructor picks the title by license, creates the tray icon and subscribes to the static
 * job events, so the shutdown option shows while a job runs and the computer can be powered off
 * when the job ends. On load it runs the license checks, shows the overview, handles "-minimized",
 * scans jobs for broken backups and starts an update check in the background. The static Handle
 * lets other code show balloon messages through this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Backup.Api;

namespace Backup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// While false, Closing cancels and only hides the window; every real close sets this to
        /// true just before calling Close().
        /// </summary>
        private bool m_forceclosing = false;
        private System.Windows.Forms.NotifyIcon m_notifyIcon = new System.Windows.Forms.NotifyIcon();

        /// <summary>
        /// Set in the constructor; ShowMessage dereferences it, so a window must be constructed
        /// before any message is shown.
        /// </summary>
        public static MainWindow Handle { get; set; }

        public MainWindow()
        {
            Handle = this;
            InitializeComponent();
            m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            // The titles set here must match the strings that App.SetForegroundWindow searches
            // for.
            if (App.LicenseType != AbCommons.Enums.LicenseTypeEnum.FULL)
            {
                Title = App.APPLICALTION_NAME;
                m_notifyIcon.Text = App.APPLICALTION_NAME;
            }
            else
            {
                Title = App.APPLICALTION_NAME_FULL;
                m_notifyIcon.Text = App.APPLICALTION_NAME_FULL;
            }
                
            Titlebar.Title = this.Title;

            // icon.ico is loaded from the application directory; if the file is missing, the
            // constructor throws.
            m_notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + @"\icon.ico");
            m_notifyIcon.Click += new EventHandler(m_notifyIcon_Click);
            m_notifyIcon.Visible = true;

            // The handlers go through this window's dispatcher, so the shutdown control changes on
            // the UI thread whatever thread raises the event.
            BackupJob.JobStart += new EventHandler((c, d) =>
            {
                this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_shutdown.Visibility = System.Windows.Visibility.Visible;

                }));
            });
            
            BackupJob.JobDone += new EventHandler((c, d) =>
            {
               
                this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_shutdown.Visibility = System.Windows.Visibility.Hidden;

                    // When the user selected shutdown, a forced power-off ("shutdown -f -s") is
                    // started after the job ends; if it can't be started, nothing happens.
                    if(m_shutdown.IsSelected)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("shutdown", "-f -s");
                        }
                        catch { }
                    }
                }));
            });
        }

        public GuiUtils.FormSwitcher FormStwitcher
        {
            get { return m_formSwitcher; }
        }

        /// <summary>
        /// Restores the window from the tray; any error while doing so is ignored.
        /// </summary>
        void m_notifyIcon_Click(object sender, EventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Visible;
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                this.ShowInTaskbar = true;
                Activate();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hiding instead of closing keeps the process, and with it the scheduler, running in the
        /// tray.
        /// </summary>
        private void m_window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_forceclosing) return;
            e.Cancel = true;
            this.Visibility = Visibility.Collapsed;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// When another instance activates this window while it is collapsed, for example through
        /// App.SetForegroundWindow, it becomes visible and returns to the taskbar.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Log.Logger.Info("OnActivated");

            if (this.Visibility == System.Windows.Visibility.Collapsed)
            {
                Log.Logger.Info("OnActivated: Make Visible");
                this.Visibility = System.Windows.Visibility.Visible;
                ShowInTaskbar = true;
            }

            base.OnActivated(e);
        }

        /// <summary>
        /// The duration becomes milliseconds for the tray balloon, so 5 seconds gives 5000.
        /// </summary>
        public static void ShowMessage(string msg, TimeSpan time)
        {
            MainWindow.Handle.m_notifyIcon.ShowBalloonTip(Convert.ToInt32(time.TotalMilliseconds), "Obrotia Backup", msg, System.Windows.Forms.ToolTipIcon.Info);
        }

        /// <summary>
        /// A non-empty CustomTitle setting replaces the title bar text.
        /// </summary>
        private void m_window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.CustomTitle))
            {
                Titlebar.Title = Properties.Settings.Default.CustomTitle;
            }

            // The affiliate code depends on the license: BASIC gives "backup", SPECIAL gives
            // "backuplt" and any other license "backupfull"; a non-empty OverrideAffiliate setting
            // wins over all of them.
            string affiliate = "backupfull";
            if (App.LicenseType == AbCommons.Enums.LicenseTypeEnum.BASIC)
            {
                affiliate = "backup";
            }
            else if (App.LicenseType == AbCommons.Enums.LicenseTypeEnum.SPECIAL)
            {
                affiliate = "backuplt";
            }
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.OverrideAffiliate))
            {
                affiliate = Properties.Settings.Default.OverrideAffiliate;
            }

            // The registration dialog runs only for non-FULL licenses, and BASIC must also pass
            // the purchase check; a failure in either closes the application for good.
            if (App.LicenseType != AbCommons.Enums.LicenseTypeEnum.FULL && !AbWpfRegistration.AbWpfRegistration.ShowRegistrationDialogIfNecessary(Settings.Language, Settings.SettingsKeeper, affiliate, "Obrotia Backup"))
            {
                m_forceclosing = true;
                this.Close();
            }
            else if (App.LicenseType == AbCommons.Enums.LicenseTypeEnum.BASIC && !View.Windows.BuyFormViewer.Check())
            {
                m_forceclosing = true;
                this.Close();
            }
            else
            {

                var commands = Environment.GetCommandLineArgs();

                var commandInfo = string.Empty;
                foreach (var command in commands)
                {
                    commandInfo += string.Format("'{0}' ", command);
                }

                Log.Logger.Info(string.Format("CommandLine: {0}", commandInfo));

                m_formSwitcher.ShowForm(GetOverwiew());

                // commands[0] is the executable, so this tests the first real argument; the window
                // is collapsed and removed from the taskbar but stays alive.
                if (commands.Length > 1 && commands[1] == "-minimized")
                {
                    Log.Logger.Info("Start minimized.");
                    ShowInTaskbar = false;
                    Visibility = Visibility.Collapsed;
                }
                else
                {
                    Log.Logger.Info("Start with a window.");
                }


                var menuItem = new System.Windows.Forms.MenuItem { Text = App.CurrentLanguage.MainWindow_Close };
                menuItem.Click += new EventHandler((c, d) =>
                {
                    m_forceclosing = true;
                    this.Close();
                });

                m_notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new[] { menuItem });

                // Runs on the UI thread during load, so any repair dialog opens before the update
                // check starts.
                MainWindow.CheckForBrokenBackups();

                // The update check runs on the thread pool; if the first call returns false, it
                // waits 15 seconds and tries once more.
                System.Threading.ThreadPool.QueueUserWorkItem(c =>
                {
                    if (!App.CheckForUpdates(false))
                    {
                        System.Threading.Thread.Sleep(15000);
                        App.CheckForUpdates(false);
                    }
                });
            }

            // When Settings.GRAPHIC is true, the whole process renders in software.
            if (Settings.GRAPHIC)
            {
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            else
            {
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
            }
        }

        /// <summary>
        /// Lock object so that scans from window load and from drive arrival never overlap.
        /// </summary>
        private static object s_checkForBrokenBackups = new object();

        /// <summary>
        /// A NullReferenceException gets one retry after one second, and any error on that retry is
        /// ignored; other exception types reach the caller.
        /// </summary>
        public static void CheckForBrokenBackups()
        {
            try
            {
                checkForBrokenBackups();
            }
            catch (NullReferenceException) {
                System.Threading.Thread.Sleep(1000);
                try
                {
                    checkForBrokenBackups();
                }
                catch { }
            }
        }

        /// <summary>
        /// Only idle jobs whose path can be read are tested; errors from GetPath are ignored. Each
        /// broken backup opens a modal repair dialog on the UI thread, and the lock stays held
        /// until that dialog closes.
        /// </summary>
        public static void checkForBrokenBackups()
        {
            lock (s_checkForBrokenBackups)
            {
                foreach (var job in App.Jobs)
                {
                    if (!job.IsRunning)
                    {
                        string path = null;
                        try
                        {
                            path = job.GetPath();
                        }
                        catch { }


                        if (!string.IsNullOrEmpty(path) && Indexer.IsBrokenBackup(path))
                        {
                            Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                            {
                                View.Windows.RepairViewer viewer = new View.Windows.RepairViewer(path);
                                viewer.ShowDialog();

                            }));
                        }
                    }
                }
            }
        }

        private View.Views.Overview GetOverwiew()
        {
            return new View.Views.Overview(m_formSwitcher);
        }

        /// <summary>
        /// Disposing the icon removes it from the tray once the window has really closed.
        /// </summary>
        private void m_window_Closed(object sender, EventArgs e)
        {
            m_notifyIcon.Visible = true;
            m_notifyIcon.Dispose();
        }

    }
}
