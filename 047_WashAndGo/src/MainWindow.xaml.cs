/*
 * Runs the program's main window. The constructor starts a background software search, builds the
 * tray icon and its close item, and labels the menus. Window_Loaded then uses the -force and
 * -background switches, the auto-cleaning setting and an optional password to decide whether the
 * window is shown, stays in the tray or starts a scan. Navigation selects fixed tabs of
 * MainTabControl, and any other dialog is placed in the last tab item, which is reused each time.
 * In background mode OnClosing only hides the window unless the tray close item set m_close first.
 * The browser and email client checks scan the running processes, then either mark the matching
 * cleaner ids as ignored or kill the processes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.Commands;
using GuiUtils;
using GuiUtils.SideMenu;
using System.Threading.Tasks;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Dialog;
using static WashAndGo.Model.Settings;
using Main = WashAndGo.Forms.Cleaner.Main;
using NmGui.WebApi;
using OutlookCleaner;

namespace WashAndGo
{
    public partial class MainWindow
    {

        /// <summary>
        /// Lets the New command run in every state, because CanExecute is set to true without any
        /// condition.
        /// </summary>
        private void NewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Queries the registration through CoBiApi, then confirms the command with a fixed message
        /// box.
        /// </summary>
        private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
           
            CoBiApi.GetCoBiRegistration();
            MessageBox.Show("The New command was invoked");
        }

        /// <summary>
        /// Public command field. Executing it with any parameter only shows a message box.
        /// </summary>
        public ICommand HelpCommand = new RelayCommand(p =>
                                                           {
                                                               MessageBox.Show("bla");
                                                           });
        /// <summary>
        /// This instance is set in the constructor and can be used for a handle to the mainwindow instance.
        /// </summary>
        public static MainWindow Handle { get; set; }

        /// <summary>
        /// Tray context menu item. setLang replaces its German default text with the translated
        /// "traymenu.close" string, so the default stays only when translation throws.
        /// </summary>
        private System.Windows.Forms.MenuItem m_menuClose = new System.Windows.Forms.MenuItem() { Text = "Schließen" };
        /// <summary>
        /// Set only by the tray close item. When it is true, OnClosing lets the window really close
        /// even in background mode.
        /// </summary>
        private bool m_close = false;
        /// <summary>
        /// Becomes true at the end of Window_Loaded.
        /// </summary>
        private bool windowSizeInitiated;

        // Initialize all WindowsForms items
        public MainWindow()
        {
            // Starts the installed-software search on a thread-pool task without awaiting it, so
            // the window keeps building while the search runs. Errors go to Log.ErrorHandler.
            System.Threading.Tasks.Task.Run(() => Search.GetAllSoftwares("WashAndGo", Log.ErrorHandler));
            // Handle is assigned before InitializeComponent, so code reached while the XAML loads
            // already sees this instance.
            Handle = this;
            InitializeComponent();
            // The automation panel binds to the shared settings view model, the same object that
            // OnClosing saves.
            m_automation.DataContext = App.SettingsVM;
            Title = App.APPLICATION_NAME;

            // initialize tray Icon (right down menu with systemtray-items)
            App.TrayIcon = new System.Windows.Forms.NotifyIcon();
            App.TrayIcon.Text = "WashAndGo";
            // The file name is appended directly to App.GetAppPath(), so that path is expected to
            // end with a separator.
            App.TrayIcon.Icon = new System.Drawing.Icon(App.GetAppPath() + "icon.ico");
            // A plain click and a click on a balloon tip both restore the window through
            // m_trayIcon_Click.
            App.TrayIcon.Click += m_trayIcon_Click;
            App.TrayIcon.BalloonTipClicked += m_trayIcon_Click;

            // initialize tray Icon menu for right down menu
            m_menuClose.Click += (e, o) =>
                                     {
                                         // m_close must be set before Close(). Otherwise OnClosing
                                         // in background mode would only hide the window again.
                                         m_close = true;
                                         Close();
                                     };
          
            // The tray icon's right-click menu holds only this close item.
            App.TrayIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new System.Windows.Forms.MenuItem[] { m_menuClose });

            // Set Events
            Activated += MainWindow_Activated;

            // Relabels the menus each time the language setting changes, so switching language
            // needs no restart.
            App.Settings.LanguageChanged += (e, o) =>
                                                {
                                                    setLang();
                                                };
            // First labelling, done after InitializeComponent because the menu items come from the
            // XAML.
            setLang();
            // The window starts on the first tab.
            GoToOverview();
        }

        /// <summary>
        /// Labels the tray menu and the side menu; the empty catch swallows a failure, so any label
        /// after it keeps its old text.
        /// </summary>
        private void setLang()
        {
            try
            {
                m_menuClose.Text = App.Settings.GetTranslatedString("traymenu.close");
                m_overviewMenuItem.Text = App.Settings.GetTranslatedString("menu.overview");
                m_cleaningMenuItem.Text = App.Settings.GetTranslatedString("menu.clean");
                m_automationMenuItem.Text = App.Settings.GetTranslatedString("menu.automation");
                m_backupcenterMenuItem.Text = App.Settings.GetTranslatedString("menu.backupcenter");
                m_toolsMenuItem.Text = App.Settings.GetTranslatedString("menu.helper");
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Only forwards to the base class. Restoring from the tray is handled by
        /// MainWindow_Activated, which the constructor subscribes.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// If the MainWindow gets focus, it should be visible
        /// and taskbar should contain its icon.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            // A false ShowInTaskbar marks the hidden-to-tray state set by OnClosing and
            // Window_Loaded. Only that state is undone here, so a normal activation changes
            // nothing.
            if (!ShowInTaskbar)
            {
                ShowInTaskbar = true;
                Visibility = Visibility.Visible;
            }
        }
        
        /// <summary>
        /// If Tray Icon is Clicked, show the Window and if
        /// Background-Mode is Active, hide the trayIcon.
        /// </summary>
        private void m_trayIcon_Click(object sender, EventArgs e)
        {
            // if the current autoCleaning mode isnt set to 'inBackground'
            // the trayIcon should only be shown if the window is minimized

            if (App.Settings.AutoCleaning != AutoClean.InBackground)
            {
                // Outside background mode the tray icon is only a way back into the hidden window,
                // so it is hidden once the window returns. In background mode it stays visible.
                // Exceptions from the NotifyIcon are swallowed.
                try
                {
                    if (App.TrayIcon.Visible)
                    {
                        App.TrayIcon.Visible = false;
                    }
                }
                catch (Exception) { }
            }

            // show the main window
            try
            {
                // A failure to make the window visible is swallowed, and the taskbar entry below
                // is restored in either case.
                Visibility = Visibility.Visible;
            }
            catch (Exception) { }

            ShowInTaskbar = true;
        }

        public void GoToOverview()
        {
            // Tab index 0 is the overview tab.
            MainTabControl.SelectedIndex = 0;
        }

        public void GoToCleaning()
        {
            // Cleaning selects tab 0, the same tab as the overview.
            MainTabControl.SelectedIndex = 0;
        }

        public void GoToAutomation()
        {
            // Tab index 1 is the automation tab.
            MainTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Lists the protocols of the cleanings kept in the backup folder.
        /// </summary>
        public void GoToBackupCenter()
        {
            // Each protocol returned by CleanProtocol.LoadAll for the backup folder gets one
            // Backup control in a vertical stack. With no protocols the panel stays empty but is
            // still shown.
            var backups = new StackPanel();
            foreach (CleanProtocol protocol in CleanProtocol.LoadAll(App.Settings.BackupFolder))
            {
                backups.Children.Add(new Controls.Backup(protocol));
            }
            // The stack is wrapped in a ScrollViewer inside a new UserControl, so a long list
            // scrolls within the dialog tab.
            SwitchToDialogOnTabControl(new UserControl { Content = new ScrollViewer { Content = backups } });
        }

        public void GoToTools()
        {
            // A new Tools form is built on each call, so nothing entered earlier carries over.
            SwitchToDialogOnTabControl(new Forms.Tools());
        }

        /// <summary>
        /// The side menu click handlers below only forward to the matching GoTo method, so clicks
        /// and calls from code take the same path.
        /// </summary>
        private void m_overview_Click(object sender, EventArgs e)
        {
            GoToOverview();
        }

        public void m_automation_Click(object sender, EventArgs e)
        {
            GoToAutomation();
        }

        private void m_backup_Click(object sender, EventArgs e)
        {
            GoToBackupCenter();
        }

        private void m_helperTools_Click(object sender, EventArgs e)
        {
            GoToTools();
        }

        private void m_clean_Click(object sender, EventArgs e)
        {
            GoToCleaning();
        }

        public void m_settings_Click(object sender, EventArgs e)
        {
            // A new Settings form is built on each click and placed in the shared dialog tab.
            SwitchToDialogOnTabControl(new Forms.Settings());
        }

        private void m_documentation_Click(object sender, EventArgs e)
        {
            // The folder of the executing assembly's first module, which is the folder the manuals
            // are looked up in.
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            // Appends a backslash unless the path is empty or already ends with one, so the format
            // string below can put the file name right after it.
            if (path != "" && path[path.Length - 1] != '\\')
            {
                path += "\\";
            }
            // Tries the manual for the current language first: a language value of de gives
            // wgo-de.pdf. When CreateProcess returns null, the English wgo-en.pdf is opened
            // instead.
            if (GuiUtils.Helper.CreateProcess(String.Format("{0}wgo-{1}.pdf", path, App.Settings.Language)) == null)
            {
                GuiUtils.Helper.CreateProcess(String.Format("{0}wgo-en.pdf", path));
            }
        }
    
       /// <summary>
       /// The static helpers reach the window through Application.Current.MainWindow. The cast
       /// throws InvalidCastException if the main window is of another type.
       /// </summary>
       public static void SwitchToOverview()
        {
            var mw = (MainWindow)(Application.Current.MainWindow);
            mw.MainTabControl.SelectedIndex = 0;
         
        }

        public static void SwitchToAutomatisation()
        {
            var mw = (MainWindow)(Application.Current.MainWindow);
            mw.MainTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Lets code without a window reference show a dialog in the shared last tab.
        /// </summary>
        public static void SwitchToDialog(UserControl userControl)
        {
            var mw = (MainWindow)(Application.Current.MainWindow);
            mw.SwitchToDialogOnTabControl(userControl);
        }

        private void SwitchToDialogOnTabControl(UserControl userControl)
        {
            // The last tab item is the single host for dialogs. Its content is replaced, so the
            // previous dialog is dropped. This needs at least one item, and that item must be a
            // TabItem for the cast.
            int lastTabItemIndex = this.MainTabControl.Items.Count - 1;
            
            ((TabItem)this.MainTabControl.Items[lastTabItemIndex]).Content = userControl;
            this.MainTabControl.SelectedIndex = lastTabItemIndex;
        }

        /// <summary>
        /// Also called from Window_Rendered with a null argument.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           // The cleaner form gets the switcher so it can change forms itself, and it is shown in
           // m_mainSwitcher before any scan below starts.
           var main = new Main { FormSwitcher = m_mainSwitcher };
           m_mainSwitcher.ShowForm(main);

            var settingsVM = App.SettingsVM;
           
            try
            {
                if (!String.IsNullOrEmpty(WashAndGo.Properties.Settings.Default.OverrideAffiliate))
                {
                    var overrideAffiliate = WashAndGo.Properties.Settings.Default.OverrideAffiliate;
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }

            this.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Visible;

            // Runs the bitness check for the three libraries before any scan below can load them.
            Assembly32Or64Checker assembly32Or64Checker = new Assembly32Or64Checker();
            assembly32Or64Checker.ReplaceSqliteDllIfNeeded("System.Data.SQLite.DLL", false);
            assembly32Or64Checker.ReplaceSqliteDllIfNeeded("Sqlite3.dll", false);
            assembly32Or64Checker.ReplaceSqliteDllIfNeeded("Interop.DSOFile.dll", true);
           
            var version = App.GetVersion();

            // execute complete cleaning if parameter is set
            List<string> args = new List<string>();
            // The argument list includes the executable path. Only the presence of a switch
            // matters, not its position.
            args.AddRange(Environment.GetCommandLineArgs());

            // if -background is executed, hide the window to not show it at execution
            if (args.IndexOf("-force") != -1 ||
                args.IndexOf("-background") != -1)
            {
                // Either switch starts the window hidden: collapsed, out of the taskbar, with the
                // tray icon shown so m_trayIcon_Click can bring it back.
                Visibility = Visibility.Collapsed;

                App.TrayIcon.Visible = true;
                ShowInTaskbar = false;
            }
            else
            {
                // On a normal start the tray icon is shown only in background mode.
                this.Visibility = Visibility.Visible;

                if (App.Settings.AutoCleaning == WashAndGo.Model.Settings.AutoClean.InBackground)
                {
                    App.TrayIcon.Visible = true;
                }
                else
                {
                    App.TrayIcon.Visible = false;
                }
            }
            
            // AskForPassword runs only when a password is set, because || short-circuits. A
            // refused password closes the window in the else branch.
            if (!App.Settings.HasPassword || EnterPassword.AskForPassword())
            {
                // Texts of the checked search exceptions only. For example, three entries with two
                // checked give an array of two texts.
                var searchExceptionsActive = App.Settings.SearchExceptions;
                var ignoredExceptions = searchExceptionsActive
                                            .Where(item => item.IsChecked)
                                            .Select(item => item.Text)
                                            .ToArray();

                // -background only stores the exceptions on the current search and starts no scan.
                // It also wins when -force is given as well.
                if (args.IndexOf("-background") != -1)
                {
                    Main.CurrentSearch.SearchExceptions = ignoredExceptions;
                }
                else if (args.IndexOf("-force") != -1 && (App.Settings.AutoCleaningForce ||
                    MessageBox.Show(App.Settings.GetTranslatedString("msg.start.autoclean"), App.Settings.GetTranslatedString("msgtitle.start.clean"),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes))
                {
                    // With -force, the scan starts without asking when AutoCleaningForce is set,
                    // otherwise only after a Yes. In OnIdle mode it runs at most once per calendar
                    // day: after a clean at 09:00, a forced start at 15:00 the same day finds an
                    // equal IdleCleanDate and closes the window.
                    if (App.Settings.AutoCleaning == AutoClean.OnIdle)
                    {
                        if (DateTime.Now.Date != App.Settings.IdleCleanDate.Date)
                        {
                            // The date is stored before the scan starts, so any later forced start
                            // on the same day closes the window.
                            App.Settings.IdleCleanDate = DateTime.Now;
                            Main.StartScanning(ignoredExceptions, true);
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else
                    {
                        // In every other auto-cleaning mode, each forced start scans.
                        Main.StartScanning(ignoredExceptions, true);
                    }
                }
                else if (App.Settings.StartCleaningOnStartUp)
                {
                    // Without a usable switch, a scan starts only when StartCleaningOnStartUp is
                    // set, with false as the second argument instead of true.
                    Main.StartScanning(ignoredExceptions, false);
                }
            }
            else
            {
                Close();
            }
            
            // The startup screen is closed without delay on every path, including after Close().
            App.StartupScreen.Close(TimeSpan.FromSeconds(0));
            windowSizeInitiated = true;
        }

        /// <summary>
        /// Takes one process snapshot shared by all six browser checks. When a browser runs, the
        /// cleaner ids for the running browsers are collected without the ignored ones. The stored
        /// BrowserAction, or the dialog's choice when ShowBrowserActionDialog is set, either
        /// blacklists those ids for the current search or kills the running browsers. The dialog's
        /// choice is not written back to the settings.
        /// </summary>
        public void CheckForRunningBrowsers()
        {
            Process[] processes = Process.GetProcesses();
            CheckProcesses chromeProcesses = new CheckProcesses(CheckProcesses.CHROME, processes);
            CheckProcesses ieProcesses = new CheckProcesses(CheckProcesses.INTERNETEXPLORER, processes);
            CheckProcesses firefoxProcesses = new CheckProcesses(CheckProcesses.FIREFOX, processes);
            CheckProcesses operaProcesses = new CheckProcesses(CheckProcesses.OPERA, processes);
            CheckProcesses safariProcesses = new CheckProcesses(CheckProcesses.SAFARI, processes);
            CheckProcesses edgeProcesses = new CheckProcesses(CheckProcesses.EDGE, processes);
            bool edgeRunning = edgeProcesses.IsRunning;
            if ((chromeProcesses.IsRunning || ieProcesses.IsRunning || firefoxProcesses.IsRunning ||
                operaProcesses.IsRunning|| safariProcesses.IsRunning || edgeProcesses.IsRunning) )
            {

                // Only the ids of browsers found running are collected.
                List<Int64> ids = new List<Int64>();
                if (chromeProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.ChromeIds()));
                }
                if (ieProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.InternetExplorerIds()));
                }
                if (firefoxProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.FirefoxIds()));
                }
                if (operaProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OperaIds()));
                }
                if (safariProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.SafariIds()));
                }
                if (edgeProcesses.IsRunning)
                {
                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.EdgeIds()));
                }
               
                // The list is empty when every id of the running browsers is ignored by the
                // cleaner. In that case no dialog appears and nothing is killed.
                if (ids.Count > 0)
                {
                 
                    CloseBrowser.Actions action = App.Settings.BrowserAction;
                    if (App.Settings.ShowBrowserActionDialog)
                    {
                        // The dialog gets one flag per browser, so it can show only the running
                        // ones.
                        var closeBrowser = new CloseBrowser()
                                        {
                                            Chrome = chromeProcesses.IsRunning,
                                            InternetExplorer = ieProcesses.IsRunning,
                                            FireFox = firefoxProcesses.IsRunning,
                                            Opera = operaProcesses.IsRunning,
                                            Safari = safariProcesses.IsRunning,
                                            Edge = edgeProcesses.IsRunning
                                        };
                        closeBrowser.ShowDialog();
                        action = closeBrowser.Action;
                    }

                    // Ignoring keeps the browsers open and adds the ids to the current search's
                    // temporary blacklist.
                    if (action == CloseBrowser.Actions.IgnoreBrowser)
                    {
                        Main.CurrentSearch.TemporaryBlacklistedIds.AddRange(ids);
                    }
                    else if (action == CloseBrowser.Actions.CloseBrowser)
                    {
                        if (chromeProcesses.IsRunning)
                        {
                            chromeProcesses.Kill();
                        }
                        if (ieProcesses.IsRunning)
                        {
                            ieProcesses.Kill();
                        }
                        if (firefoxProcesses.IsRunning)
                        {
                            firefoxProcesses.Kill();
                        }
                        if (operaProcesses.IsRunning)
                        {
                            operaProcesses.Kill();
                        }
                        if (safariProcesses.IsRunning)
                        {
                            safariProcesses.Kill();
                        }
                        if (edgeProcesses.IsRunning)
                        {
                            edgeProcesses.Kill();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool. Only true clears DoInitQuestions, so cancelling the
        /// dialog means it is shown again next time.
        /// </summary>
        private static void CheckInitQuestion()
        {
            if (App.Settings.DoInitQuestions)
            {
                InitQuestions initQuestions = new InitQuestions();
                if (initQuestions.ShowDialog() ?? false)
                {
                    App.Settings.DoInitQuestions = false;
                }
            }
        }

        /// <summary>
        /// Outlook counts as blocking only when IsOutlookApiUsable returns false. The other four
        /// clients count whenever they run. Nothing happens unless GetCleaningEmailsEnabled is
        /// true.
        /// </summary>
        private static void CheckForRunningEmailClients()
        {
            Process[] processes = Process.GetProcesses();
            CheckProcesses outlookProcess = new CheckProcesses(CheckProcesses.OUTLOOK, processes);
            CheckProcesses thunderbirdProcess = new CheckProcesses(CheckProcesses.THUNDERBIRD, processes);
            CheckProcesses winMailProcess = new CheckProcesses(CheckProcesses.WINMAIL, processes);
            CheckProcesses winLMailProcess = new CheckProcesses(CheckProcesses.WINLMAIL, processes);
            CheckProcesses outlookExpressProcess = new CheckProcesses(CheckProcesses.OUTLOOKEXPRESS, processes);
            OutlookCleaner.OutlookCleaner objOutlookCleaner = OutlookCleaner.OutlookCleaner.Instance;
            if ((outlookProcess.IsRunning && !objOutlookCleaner.IsOutlookApiUsable(outlookProcess.IsRunning)) || thunderbirdProcess.IsRunning || winMailProcess.IsRunning || outlookExpressProcess.IsRunning || winLMailProcess.IsRunning)
            {
                if (ApplicationIdHepler.GetCleaningEmailsEnabled(Log.ErrorHandler))
                {
                    // Starts from the stored action, which the dialog below may replace.
                    var action = App.Settings.EmailClientAction;
                    if (App.Settings.ShowEmailClientActionDialog)
                    {

                        // The dialog stays on top and shows WinMail, Windows Live Mail and Outlook
                        // Express under a single OeWinMail flag.
                        var closeEmailClient = new CloseEmailClient()
                                                   {
                                                       Outlook =
                                                           outlookProcess.IsRunning &&
                                                           !objOutlookCleaner.IsOutlookApiUsable(outlookProcess.IsRunning),
                                                       Thunderbird = thunderbirdProcess.IsRunning,
                                                       OeWinMail = winMailProcess.IsRunning || outlookExpressProcess.IsRunning || winLMailProcess.IsRunning,
                                                       Topmost = true
                                                   };
                        closeEmailClient.ShowDialog();
                        action = closeEmailClient.Action;
                    }

                    switch (action)
                    {
                        case CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT:
                            {
                                // Unlike the browser path, an ignore choice is written to the
                                // settings as the email client action.
                                App.Settings.EmailClientAction = CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT;
                                if ((outlookProcess.IsRunning &&
                                     !objOutlookCleaner.IsOutlookApiUsable(outlookProcess.IsRunning)) ||
                                    thunderbirdProcess.IsRunning || winMailProcess.IsRunning ||
                                    outlookExpressProcess.IsRunning || winLMailProcess.IsRunning)
                                {
                                    // Collects the ids of all four client groups whether or not
                                    // each one is running.
                                    var ids = new List<Int64>();
                                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OutlookIds()));
                                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.InternetThunderbirdIds()));
                                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.WinMailIds()));
                                    ids.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OutlookExpressIds()));


                                    // The static list is cleared and refilled, so it is replaced
                                    // rather than extended on each call.
                                    CloseEmailClient.IgnoredEmailCleanerIds.Clear();
                                    foreach (var id in ids)
                                    {
                                        CloseEmailClient.IgnoredEmailCleanerIds.Add(id);
                                    }
                                    
                                }
                            }
                            break;

                        // Kills each running client, and Outlook only when its API is not usable.
                        case CloseEmailClient.Actions.CLOSE_EMAIL_CLIENT:
                            {
                                if (outlookProcess.IsRunning &&
                                    !objOutlookCleaner.IsOutlookApiUsable(outlookProcess.IsRunning))
                                {
                                    outlookProcess.Kill();
                                }
                                if (thunderbirdProcess.IsRunning)
                                {
                                    thunderbirdProcess.Kill();
                                }
                                if (winMailProcess.IsRunning)
                                {
                                    winMailProcess.Kill();
                                }
                                if (winLMailProcess.IsRunning)
                                {
                                    winLMailProcess.Kill();
                                }
                                if (outlookExpressProcess.IsRunning)
                                {
                                    outlookExpressProcess.Kill();
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Do not exit the Window/App but deactivate it if AutoClean is InBackground.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Window should not be closed if AutoClean == InBackground
            if (App.Settings.AutoCleaning == AutoClean.InBackground && !m_close)
            {
                // The balloon stays for 5 seconds, which is 5000 ms for ShowBalloonTip.
                if (App.Settings.ShowBalloonTips)
                {
                    App.TrayIcon.ShowBalloonTip((int)TimeSpan.FromSeconds(5).TotalMilliseconds, 
                        "WashAndGo", App.Settings.GetTranslatedString("traymsg.background"), System.Windows.Forms.ToolTipIcon.Info);
                }
                // Cancelling the close and hiding the window from the taskbar gives the state that
                // MainWindow_Activated and m_trayIcon_Click undo.
                e.Cancel = true;
                Visibility = Visibility.Collapsed;

                ShowInTaskbar = false;
            }
            // or kill all tasks.
            else
            {
                // A real close cancels every running cancelable progress item before the window
                // goes.
                ProgressItemCancelable.CancelAll();
            }
            // The settings are saved on both paths, including when the close is cancelled and the
            // window only hides.
            App.SettingsVM.Save();
            base.OnClosing(e);
        }

        private void SettingsButtonClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void ShadowedWindow_StateChanged(object sender, EventArgs e)
        {
        }

        private void Window_Rendered(object sender, EventArgs e)
        {
            // Window_Loaded never reads its event arguments, so passing null changes nothing in
            // it.
            Window_Loaded(sender, null);
        }
    }
}
