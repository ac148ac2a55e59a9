/*
 * Runs the scan, backup and clean sequence through two parallel pipelines that share the static
 * CurrentSearch. The instance pipeline drives this control's panels: m_cleaning_Click starts a
 * Backup, its Finished handler creates a Cleaner from that backup, startCleaner runs it, and
 * m_cleaner_Finished saves the protocol and fills the result panel, with each StatusChanged
 * handler marshalling progress onto the dispatcher. The static pipeline follows the same
 * backup-then-clean order through StartCleaning, BackupFinished, StartCleaner and CleanerFinished,
 * reporting only percentages and states to App.MainViewModel. StartScanning can close or
 * temporarily blacklist running mail clients and browsers before it starts the search, while
 * SearchStatusChanged maps each search step to a progress band that UpdateProgress animates on a
 * background task. Assigning CurrentSearch raises CurrentSearchChanged, which makes every
 * subscribed control rebind to the new search.
 */
using ChuckCore.Perform;
using GuiUtils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Dialog;
using WashAndGo.Model;
using WashAndGo.Model.ValueObject;
using WashAndGo.ViewModel.ViewModels;


namespace WashAndGo.Forms.Cleaner
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : UserControl
    {
        /// <summary>
        /// The constructor, an unforced search finish and a finished clean all set this to reclean,
        /// and reclean clears it to null. A null value therefore marks a restarted scan that has
        /// not yet reached one of those points.
        /// </summary>
        public static RecleanEventHandler Clean = null;

        public FormSwitcher FormSwitcher { get; set; }

        /// <summary>
        /// Built once by the static initializer from App.Settings, and replaced only through the
        /// CurrentSearch setter, as reclean does.
        /// </summary>
        private static Search s_currentSearch = new Search(Log.ErrorHandler, "WashAndGo", App.SHREDDER_LOCK, App.Settings.IsGermanLanguage);
        public static Search CurrentSearch
        {
            get { return s_currentSearch; }
            // The setter raises CurrentSearchChanged with the new search as sender and null event
            // args. Every constructed Main subscribes, so each assignment re-runs init on all of
            // them.
            set
            {
                s_currentSearch = value;
                if (CurrentSearchChanged != null)
                {
                    CurrentSearchChanged(value, null);
                }
            }
        }
        public static event EventHandler CurrentSearchChanged;


        public ViewModel.ViewModels.WAndGoState CurrentStatus { get; set; }


        /// <summary>
        /// Wraps the current search together with m_status. It is rebuilt by every init call, so it
        /// always follows the latest CurrentSearch.
        /// </summary>
        private SearchHelper m_searchHelper;

        /// <summary>
        /// Backup for the instance pipeline; m_cleaning_Click creates it together with the progress
        /// bar and text below for each run.
        /// </summary>
        private Backup m_backup;
        private ProgressBar m_backupProgressBar;
        private TextBlock m_backupInfoText;

        /// <summary>
        /// Created from m_backup in m_backup_Finished, and later read by the protocol and
        /// delete-list clicks, so those clicks need a completed run.
        /// </summary>
        private WashAndGo.Api.Cleaner m_cleaner;
        private ProgressBar m_cleanerProgressBar;
        private TextBlock m_cleanerInfoText;
        private bool m_ignoreBrowser = false;

        /// <summary>
        /// Backup for the static pipeline only; StartCleaning replaces it on each call.
        /// </summary>
        public static Backup Backup { get; set; } = null;
        /// <summary>
        /// DirectoryNotFoundError on the instance backup sets this flag; m_backup_Finished reads
        /// and clears it, and m_cleaner_Finished reads it to choose between showing results and
        /// hiding the panels.
        /// </summary>
        private bool haserror = false;
        /// <summary>
        /// Static counterpart of haserror: set by the static backup's DirectoryNotFoundError, read
        /// by BackupFinished and CleanerFinished, and cleared after the error path runs.
        /// </summary>
        public static bool HasError { get; set; } = false;

        public static WashAndGo.Api.Cleaner Cleaner { get; set; } = null;

        /// <summary>
        /// When this is true at search finish, Search_StatusChanged starts cleaning without waiting
        /// for the user and then resets it to false.
        /// </summary>
        public static bool Force { get; set; }



        public Main()
        {
            this.InitializeComponent();
            init();
            // A missing init-dialog flag marks a first start, which makes the default rule
            // exceptions get set below.
            if (App.Settings.InitDialogShowed == false)
            {
                App.Settings.IsFirstStart = true;
            }

            // ---------------------------------------------------------------------
            // Set default exceptions in first start or when they have been changed 
            // or user wants to reset it by deleting settings file.
            // ---------------------------------------------------------------------
            var ruleExceptions = new RuleExceptions(CurrentSearch);
            // Default exceptions are written only on a first start, and the flag is then cleared
            // so later constructions keep the user's own exceptions.
            if (App.Settings.IsFirstStart)
            {
                ruleExceptions.setExceptions();
                App.Settings.IsFirstStart = false;
            }
            // This comparison must run before SettingsVersion is overwritten below; otherwise it
            // would compare the current version with itself and never detect an update.
            if (this.IsSettingsVersionOlderThanCurrentVersion())
            {
                ruleExceptions.DisableRuleExceptionsAfterUpdate(false);
            }
            App.Settings.SettingsVersion = AbDefault.AbstractApplication.AppInformation.VersionString;
            // Unlike the two conditional steps above, this runs on every construction.
            ruleExceptions.DisableProblematicRules();
            Clean = new RecleanEventHandler(reclean);


            // init has already run once, and this subscription makes each later CurrentSearch
            // replacement run it again.
            CurrentSearchChanged += Main_CurrentSearchChanged;
            // A language change re-applies every translated text through setLang.
            App.Settings.LanguageChanged += (e, o) => { setLang(); };
            setLang();
        }

        //
        // Check if Settings version is older than current program version
        //
        private bool IsSettingsVersionOlderThanCurrentVersion()
        {
            // --------------------------
            // Get current program version
            // --------------------------
            double.TryParse(AbDefault.AbstractApplication.AppInformation.VersionString, out var version);

            // ------------------------
            // Get version of settings
            // ------------------------
            double.TryParse(App.Settings.SettingsVersion, out var settingsVersion);

            // ------------------------
            // Compare versions
            // ------------------------
            return version > settingsVersion;
        }

        /// <summary>
        /// Sets each visible text from its translation key in order. The empty catch swallows any
        /// exception, which leaves that control and every control after it with its previous text.
        /// </summary>
        private void setLang()
        {
            try
            {
                m_title.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.title");

                m_status.TitleNormal = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.status.text");
                m_status.TitleWait = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.status.text.wait");

                m_manuelText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.manuel.text");
                m_cleanerStart.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.cleaner.start");

                m_backupStatus.TitleNormal = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.backupstatus.text");
                m_cleanerStatus.TitleNormal = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.cleanerstatus.text");

                m_automationLinkInfo.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.automationlink.info");
                m_automationLink.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.automationlink.text");

                m_filesNotDeletedText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.show.delete.list.text0");
                m_restart.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.restart.text");
                m_showDeleteList.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.show.delete.list.text");
                m_protocolText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.protocol.text");
            }
            catch { }
        }

        private void Main_CurrentSearchChanged(object sender, EventArgs e)
        {
            init();
        }

        /// <summary>
        /// Attaches to the current search's Finished event. It is called from the constructor, from
        /// Loaded when needed and on each search replacement.
        /// </summary>
        private void init()
        {
            m_searchHelper = new SearchHelper(CurrentSearch, m_status);
            m_searchHelper.Search.Finished += Search_StatusChanged;

            // A search that finished before the handler was attached is handled here by showing
            // the buttons at once.
            if (m_searchHelper.Search.Status == StatusTypes.Finished)
            {
                m_buttons.Visibility = Visibility.Visible;
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The constructor already calls init, so this only acts if m_searchHelper is still
            // unset when the control loads.
            if (m_searchHelper == null)
            {
                init();
            }
        }

        /// <summary>
        /// Tests CurrentSearch rather than the sender. All UI work goes through Dispatcher.Invoke,
        /// which blocks the raising thread until the block has run on the UI thread.
        /// </summary>
        private void Search_StatusChanged(object sender, EventArgs e)
        {
            if (CurrentSearch.Status == StatusTypes.Finished)
            {
                Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_buttons.Visibility = Visibility.Visible;
                    m_status.CurrentStatus = Controls.Status.StatusTypes.Ready;
                    m_status.Image = new BitmapImage(new Uri("/WashAndGo;component/Images/2015/ausrufezeichen.png", UriKind.Relative));
                    m_status.m_LoadingImage.Stretch = Stretch.None;
                    m_status.m_LoadingImage.Width = 80;
                    m_status.m_LoadingImage.Height = 80;
                    m_status.Margin = new Thickness(-32, m_status.Margin.Top, m_status.Margin.Right, m_status.Margin.Bottom);
                    m_status.ShowSpinners = false;
                    m_status.m_LoadingImage.SnapsToDevicePixels = true;
                    // A forced reclean skips the buttons and goes straight into backup and clean.
                    // Otherwise Clean is re-armed so that another restart can be requested.
                    if (Force)
                    {
                        m_cleaning_Click(null, null);
                        Force = false;
                    }
                    else Clean = new RecleanEventHandler(reclean);
                }));
            }
        }

        private void m_buttons_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible plays the fade-in storyboard from resources; hiding the
            // buttons plays nothing.
            if (sender == m_buttons && (bool)e.NewValue)
            {
                (this.FindResource("ButtonsFadeIn") as Storyboard).Begin(this);
            }
        }

        private void m_checkResults_Click(object sender, RoutedEventArgs e)
        {
            // Opens the result checker on the SEARCH child of the result tree. Done and Canceled
            // both slide back to this control.
            CheckSearchResult result = new CheckSearchResult(CurrentSearch.ResultsTree.GetChildNodeWithName("SEARCH"), true);
            result.Done += (x, o) => FormSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Left);
            result.Canceled += (y, o) => FormSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Left);
            FormSwitcher.ShowForm(result);
        }

        /// <summary>
        /// Starts the instance backup. Search_StatusChanged also calls it with null arguments for
        /// forced recleans, and it does not use either argument.
        /// </summary>
        private void m_cleaning_Click(object sender, RoutedEventArgs e)
        {
            //Disable Button and Show Status
            m_buttons.Visibility = Visibility.Collapsed;
            mainGrid.Visibility = Visibility.Visible;

            // The clean time is stamped when the backup starts, before any deletion happens.
            App.Settings.LastClean = DateTime.Now;
            // The dialog is modal. Only an OK result turns the questions off for later runs, and
            // the run continues whatever the result.
            if (App.Settings.DoInitQuestions)
            {
                InitQuestions dlg = new InitQuestions();
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    // ok: save information whether or not the questions must be done at the next start
                    // and deactive them from now on. Activate them whenever cleaner is startet.              
                    App.Settings.DoInitQuestions = false;
                }
            }
            m_backupStatus.Visibility = Visibility.Visible;
            m_backupStatus_grid.Visibility = Visibility.Visible;

            m_backupStatus.m_LoadingImage.Source = new BitmapImage(new Uri("/WashAndGo;component/Images/2015/icon_backups.png", UriKind.Relative));

            // A new bar and text are created for each run; reclean clears the status panel before
            // a new run adds them.
            m_backupProgressBar = new ProgressBar();
            m_backupProgressBar.MinWidth = 200;
            m_backupStatus.AddStatus(m_backupProgressBar);

            m_backupInfoText = new TextBlock();
            m_backupInfoText.Margin = new Thickness(15, 0, 0, 0);
            m_backupInfoText.MaxWidth = 400;
            m_backupInfoText.TextWrapping = TextWrapping.Wrap;
            m_backupStatus.AddStatus(m_backupInfoText);

            //Create backup and add eventhandlers
            m_backup = CurrentSearch.CreateBackup();
            // The user password is applied only when one is configured; otherwise the backup keeps
            // its own setting.
            if (App.Settings.HasBackupPassword)
                m_backup.UserDefinedPassword = App.Settings.BackupPassword;

            // A value of 0 means no size limit. Otherwise the setting is cast to long before
            // multiplying, so 4 GB gives 4294967296 without overflowing int.
            if (App.Settings.MaxFileSizeInGB == 0)
                m_backup.MaxBackupFileSize = long.MaxValue;
            else
                m_backup.MaxBackupFileSize = (long)App.Settings.MaxFileSizeInGB * 1024 * 1024 * 1024;

            // Handlers are attached before Start so that no status or finish event is missed.
            m_backup.StatusChanged += m_backup_StatusChanged;
            m_backup.Finished += m_backup_Finished;
            // Sets haserror so that m_backup_Finished skips creating a cleaner. Only the change
            // that shows the buttons again is marshalled to the UI thread, which lets the user
            // retry.
            m_backup.DirectoryNotFoundError += (@as, o) =>
            {
                haserror = true;
                System.Windows.Forms.MessageBox.Show(App.Settings.GetTranslatedString("msg.no.backupfolder"));
                Dispatcher.Invoke(new Action(() =>
                {
                    this.m_buttons.Visibility = Visibility.Visible;
                }));
            };
            // With backups switched off the backup object is still started, because its Finished
            // event is what creates and starts the cleaner.
            if (App.Settings.UseBackups == false)
            {
                m_backup.doBackup = false;
            }
            m_backup.Start();
            m_backupStatus.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.Loading;
        }

        /// <summary>
        /// These hold the progress band of the current search step. SearchStatusChanged writes them
        /// and the UpdateProgress task reads them; _minProgress reaching 100 ends that task's loop.
        /// </summary>
        static int _maxProgress;
        static int _minProgress;

        /// <summary>
        /// Static counterpart of m_cleaning_Click that drives App.MainViewModel instead of
        /// controls. The state is set to Backup both before the backup is created and after it
        /// starts.
        /// </summary>
        public static void StartCleaning()
        {
            App.Settings.LastClean = DateTime.Now;
            if (App.Settings.DoInitQuestions)
            {
                InitQuestions dlg = new InitQuestions();
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    // ok: save information whether or not the questions must be done at the next start
                    // and deactive them from now on. Activate them whenever cleaner is startet.              
                    App.Settings.DoInitQuestions = false;
                }
            }
            //Create backup and add eventhandlers
            App.MainViewModel.CurrentState = WAndGoState.Backup;

            // Replaces any previous static Backup. Its handlers below are attached to the new
            // object only.
            Backup = CurrentSearch.CreateBackup();
            if (App.Settings.HasBackupPassword)
                Backup.UserDefinedPassword = App.Settings.BackupPassword;

            // Same size rule as the instance path: 0 means unlimited, otherwise the value is the
            // setting in GB times 1024^3, computed in long.
            if (App.Settings.MaxFileSizeInGB == 0)
                Backup.MaxBackupFileSize = long.MaxValue;
            else
                Backup.MaxBackupFileSize = (long)App.Settings.MaxFileSizeInGB * 1024 * 1024 * 1024;

            // ProgressBar is shown
            App.MainViewModel.HasProgressPercentage = true;
            Backup.StatusChanged += BackupStatusChanged;
            Backup.Finished += BackupFinished;
            // Sets the Error state at once and raises HasError, so BackupFinished routes to
            // CleanerFinished, which keeps the Error state instead of building a result.
            Backup.DirectoryNotFoundError += (e, o) =>
            {
                HasError = true;
                App.MainViewModel.CurrentState = WAndGoState.Error;
                System.Windows.Forms.MessageBox.Show(App.Settings.GetTranslatedString("msg.no.backupfolder"));
            };
            // The backup still starts with backups off, because BackupFinished is what creates the
            // cleaner.
            if (App.Settings.UseBackups == false)
            {
                Backup.doBackup = false;
            }
            Backup.Start();
            App.MainViewModel.CurrentState = WAndGoState.Backup;
        }

        /// <summary>
        /// Event is fired when status of backup services changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void BackupStatusChanged(object sender, EventArgs e)
        {
            // Calc Percentage
            double actualOffset = Backup.CurrentBytesOffset > 0 && Backup.CurrentBytesOffset <= Backup.BytesCount ? Backup.CurrentBytesOffset : 0;
            // The offset counts only inside the range (0, BytesCount], otherwise it is 0. With no
            // byte count the divisor becomes 100 and the offset is 0, giving 0%. Example: 50 of
            // 200 bytes gives (int)(0.25 * 100) = 25.
            double bytesCount = Backup.BytesCount > 0 ? Backup.BytesCount : 100;
            App.MainViewModel.ActualProgressPercentage = (int)((actualOffset) / (bytesCount) * (100));
        }

        /// <summary>
        /// Uses the same clamping as BackupStatusChanged, but on the bar. The text then shows the
        /// bar's own ratio, so Value 30 of Maximum 120 is shown as 25.
        /// </summary>
        private void m_backup_StatusChanged(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
            {
                m_backupProgressBar.Maximum = m_backup.BytesCount > 0 ? m_backup.BytesCount : 100;
                m_backupProgressBar.Value = m_backup.CurrentBytesOffset > 0 && m_backup.CurrentBytesOffset <= m_backup.BytesCount ? m_backup.CurrentBytesOffset : 0;
                m_backupInfoText.TextWrapping = TextWrapping.Wrap;
                m_backupInfoText.Text = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.back.info.text"), (int)(m_backupProgressBar.Value / m_backupProgressBar.Maximum * 100));
            }));
        }

        private void m_backup_Finished(object sender, EventArgs e)
        {

            // On error it reuses m_cleaner_Finished. With haserror still set, that method marks
            // the cleaner panel done and then hides both panels; the flag is cleared only
            // afterwards.
            if (haserror)
            {
                m_cleaner_Finished(null, null);
                haserror = false;
            }
            else
            {
                // The first block marks the backup panel as done with the ok image and full
                // progress.
                App.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_backupStatus.ShowSpinners = false;
                    m_backupStatus.Image = new BitmapImage(new Uri("/WashAndGo;component/Images/2015/ok.png", UriKind.Relative)) { DecodePixelHeight = 42, DecodePixelWidth = 42 };
                    m_backupStatus.m_LoadingImage.Margin = new Thickness(0);
                    m_backupStatus.m_LoadingImage.Width = 48;
                    m_backupStatus.m_LoadingImage.Height = 48;
                    m_backupStatus.m_LoadingImage.Stretch = Stretch.UniformToFill;
                    m_backupStatus.Progress = 100;
                }));
                Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_backupStatus.RemoveStatus(m_backupProgressBar);
                    m_backupInfoText.TextWrapping = TextWrapping.Wrap;
                    m_backupInfoText.Width = 300;
                    m_backupInfoText.MaxWidth = 300;
                    // The message depends on SaveBackups: 0 and 1 each have their own key, and any
                    // other count, for example 5, is put into the savebackup.3 format.
                    if (App.Settings.UseBackups)
                    {
                        if (App.Settings.SaveBackups == 0)
                        {
                            m_backupInfoText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.savebackup.1");
                        }
                        else if (App.Settings.SaveBackups == 1)
                        {
                            m_backupInfoText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.savebackup.2");
                        }
                        else
                        {
                            m_backupInfoText.Text = String.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.savebackup.3"), App.Settings.SaveBackups);
                        }
                    }
                    else
                    {
                        // User doesn't want to save a backup!
                        m_backupInfoText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.savebackup.4") + " " + App.Settings.GetTranslatedString("dlg.forms.cleaner.main.savebackup.5");
                    }
                    m_backupStatus.CurrentStatus = Controls.Status.StatusTypes.Ready;


                    // Adds a link under the backup panel that opens the settings through the main
                    // window's handler.
                    Link link = new Link();
                    link.Margin = new Thickness(5, 0, 0, 0);
                    link.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.backup.config");
                    link.HorizontalAlignment = HorizontalAlignment.Left;
                    link.Click += MainWindow.Handle.m_settings_Click;
                    m_backupStatus.AddStatus(link);

                    //Create cleaner and add eventhandlers
                    m_cleaner = m_backup.CreateClean(App.Settings.DeleteMethod, App.Settings.ProtocolsType, App.Settings.IsGermanLanguage);

                    // Called inside this dispatcher block because it creates controls and adds
                    // them to the cleaner panel.
                    startCleaner();
                }));

            }
        }


        /// <summary>
        /// With HasError set, CleanerFinished only sets the Error state, and the flag is then
        /// cleared. Otherwise progress is shown full and a cleaner is built from the static Backup.
        /// </summary>
        private static void BackupFinished(object sender, EventArgs e)
        {
            if (HasError)
            {
                CleanerFinished(null, null);
                HasError = false;
            }
            else
            {
                App.MainViewModel.ActualProgressPercentage = 100;
                Cleaner = Backup.CreateClean(App.Settings.DeleteMethod, App.Settings.ProtocolsType, App.Settings.IsGermanLanguage);
                StartCleaner();
            }
        }

        /// <summary>
        /// Handlers are added on every call, before Start, to whatever Cleaner currently holds.
        /// </summary>
        public static void StartCleaner()
        {
            // ProgressBar is shown
            App.MainViewModel.HasProgressPercentage = true;
            Cleaner.StatusChanged += CleanerStatusChanged;
            Cleaner.Finished += CleanerFinished;
            try
            {
                // The search's registry flag is refreshed from settings just before the cleaner
                // starts.
                CurrentSearch.ScanRegistry = App.Settings.ScanRegistry;
                // If Start throws, the exception is logged and the state stays at Backup, because
                // the Cleaning assignment comes after Start.
                Cleaner.Start();
                // After backup, state is changed to cleaning
                App.MainViewModel.CurrentState = WAndGoState.Cleaning;
                if (App.Settings.HasBackupPassword)
                    Backup.UserDefinedPassword = App.Settings.BackupPassword;
            }
            catch (Exception ex)
            {
                AbLog.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Instance counterpart of StartCleaner. It builds the cleaner panel's bar and text first,
        /// so that the status handler has controls to update.
        /// </summary>
        private void startCleaner()
        {
            m_cleanerStatus.Visibility = Visibility.Visible;
            m_cleanerStatus_grid.Visibility = Visibility.Visible;

            m_cleanerStatus.m_LoadingImage.Source = new BitmapImage(new Uri("/WashAndGo;component/Images/2015/icon_defrag.png", UriKind.Relative));

            // The Status control's Progress is set to 100, while the separate bar starts at 0 of
            // 100 until the first status update.
            m_cleanerStatus.Progress = 100;
            m_cleanerProgressBar = new ProgressBar();
            m_cleanerProgressBar.MinWidth = 200;
            m_cleanerProgressBar.Value = 0;
            m_cleanerProgressBar.Maximum = 100;
            m_cleanerStatus.AddStatus(m_cleanerProgressBar);

            m_cleanerInfoText = new TextBlock();
            m_cleanerInfoText.Margin = new Thickness(15, 0, 0, 0);
            m_cleanerInfoText.MaxWidth = 400;
            m_cleanerInfoText.TextWrapping = TextWrapping.Wrap;
            m_cleanerStatus.AddStatus(m_cleanerInfoText);

            // Attached before Start so that the first progress and finish events reach the panel.
            m_cleaner.StatusChanged += m_cleaner_StatusChanged;
            m_cleaner.Finished += m_cleaner_Finished;
            try
            {
                CurrentSearch.ScanRegistry = App.Settings.ScanRegistry;
                // A throwing Start is logged, and the panel then stays without the Loading status.
                m_cleaner.Start();
                m_cleanerStatus.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.Loading;
                if (App.Settings.HasBackupPassword)
                    m_backup.UserDefinedPassword = App.Settings.BackupPassword;
            }
            catch (Exception ex)
            {
                AbLog.Log.Instance.Error(ex);
            }
        }

        private static void CleanerStatusChanged(object sender, EventArgs e)
        {
            // The ratio is computed in float and truncated. For example, 37 of 120 traces gives
            // 30.83 and shows 30; a zero count gives 0.
            int traceProcessed = Cleaner.TracesToBeDeletedCount > 0 ? (int)(((float)Cleaner.CurrentOffset / (float)Cleaner.TracesToBeDeletedCount) * 100) : 0;

            App.MainViewModel.ActualProgressPercentage = traceProcessed;
        }

        /// <summary>
        /// Marshals each cleaner update to the UI thread and waits for it, then sets the bar and a
        /// percentage text or the protocol message.
        /// </summary>
        private void m_cleaner_StatusChanged(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    int traceProcessed = m_cleaner.TracesToBeDeletedCount > 0 ? (int)(((float)m_cleaner.CurrentOffset / (float)m_cleaner.TracesToBeDeletedCount) * 100) : 0;
                    // A zero trace count uses Maximum 1, so the bar keeps a non-zero range.
                    m_cleanerProgressBar.Maximum = m_cleaner.TracesToBeDeletedCount == 0L ? 1 : m_cleaner.TracesToBeDeletedCount;
                    m_cleanerProgressBar.Value = m_cleaner.CurrentOffset;
                    // While the protocol is being written, that message replaces the percentage.
                    if (m_cleaner.IsCreatingProtocol)
                    {
                        m_cleanerInfoText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.createing.protocol");
                    }
                    else
                    {
                        m_cleanerInfoText.Text = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.traces.cleaned"), traceProcessed);
                    }
                }));
        }


        /// <summary>
        /// On success it saves the protocol, schedules undeleted files for deletion on restart, and
        /// publishes counts and sizes before switching to Result.
        /// </summary>
        private static void CleanerFinished(object sender, EventArgs e)
        {
            if (!HasError)
            {
                CleanProtocol protocol = Cleaner.CreateCleanProtocol();
                protocol.Save();

                if (Cleaner.NotDeletedFiles.Count > 0)
                {
                    Cleaner.DeleteNotDeletedFilesOnRestart();
                }
                // SizeOpenTillRestart is the search's permanent-deletion size minus the protocol's
                // FileGarbageMegaBytes; for example, 500 - 120 = 380.
                var WashedSize = CurrentSearch.SizeOfAllTracesThatWillBeDeletedPermanently;
                var BlockedSize = WashedSize - protocol.FileGarbageMegaBytes;

                App.MainViewModel.CleaningResult = new CleaningResultValueObject
                {
                    Traces = Cleaner.TracesToBeDeletedCount,
                    Size = WashedSize,
                    SizeOpenTillRestart = BlockedSize
                };
                App.MainViewModel.CurrentState = WAndGoState.Result;

            }
            else
            {
                App.MainViewModel.CurrentState = WAndGoState.Error;
            }
        }

        /// <summary>
        /// The first block runs in every case and marks the cleaner panel done. After it, haserror
        /// chooses between filling the results and hiding both panels.
        /// </summary>
        private void m_cleaner_Finished(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
            {
                m_cleanerStatus.ShowSpinners = false;
                m_cleanerStatus.Image = new BitmapImage(new Uri("/WashAndGo;component/Images/2015/ok.png", UriKind.Relative)) { DecodePixelHeight = 42, DecodePixelWidth = 42 };
                m_cleanerStatus.m_LoadingImage.SnapsToDevicePixels = true;
                m_cleanerStatus.m_LoadingImage.Width = 48;
                m_cleanerStatus.m_LoadingImage.Height = 48;
                m_cleanerStatus.m_LoadingImage.Stretch = Stretch.UniformToFill;
                m_cleanerStatus.m_LoadingImage.Margin = new Thickness(0);
                m_cleanerStatus.Progress = 100;
            }));
            if (!haserror)
            {
                // The protocol is saved before the UI update, because its FileGarbageMegaBytes
                // feeds the title choice and the figures below.
                CleanProtocol protocol = m_cleaner.CreateCleanProtocol();
                protocol.Save();

                Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_resultTitle.TextWrapping = TextWrapping.Wrap;
                    // The longer title is used when either limit is passed. For example, 80 traces
                    // with 60 in FileGarbageMegaBytes still chooses it, while 80 traces with 40
                    // does not.
                    if (m_cleaner.TracesToBeDeletedCount > 100 || protocol.FileGarbageMegaBytes > 50)
                    {
                        m_resultTitle.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.resultTitle.text");
                    }
                    else
                    {
                        m_resultTitle.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.resultTitle.text2");
                    }
                    // Clean is re-armed here, which ends the null period that reclean started.
                    Clean = new RecleanEventHandler(reclean);
                    // traceCount holds the search's permanent-deletion size rather than a count.
                    // fg is that size minus FileGarbageMegaBytes and is shown in
                    // m_filesNotDeleted.
                    double traceCount = m_searchHelper.Search.SizeOfAllTracesThatWillBeDeletedPermanently;
                    double fg = traceCount - protocol.FileGarbageMegaBytes;

                    m_doneInfoText1.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.doneInfo.text1");
                    m_doneInfoTextNumber1.Text = string.Format("{0:N0}", m_cleaner.TracesToBeDeletedCount);
                    m_doneInfoText2.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.doneInfo.text2");
                    m_doneInfoTextNumber2.Text = string.Format("{0:N0}", traceCount);
                    m_doneInfoText3.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.doneInfo.text3");
                    m_filesNotDeleted.Text = string.Format("{0:N0}", fg);

                    m_cleanerStatus.RemoveStatus(m_cleanerProgressBar);
                    m_cleanerStatus.CurrentStatus = WashAndGo.Controls.Status.StatusTypes.Ready;
                    m_cleanerInfoText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.main.resultTitle.text2");

                    m_doneInfo.Visibility = Visibility.Visible;

                    ProtocolsType showProto = App.Settings.ProtocolsType;
                    // With the Both protocol type the button that opens a zipped protocol stays
                    // hidden.
                    if (showProto == ProtocolsType.Both)
                    {
                        // no zipped protocol is shown
                        m_protocolButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        m_protocolButton.Visibility = Visibility.Visible;
                    }

                    // Files that could not be deleted are scheduled for deletion on restart, and
                    // the restart hint is shown.
                    if (m_cleaner.NotDeletedFiles.Count > 0)
                    {
                        m_cleaner.DeleteNotDeletedFilesOnRestart();
                        m_restartInfo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_restartInfo.Visibility = Visibility.Collapsed;
                    }
                }));
            }
            else
            {
                // Error path: both status panels collapse, leaving only what m_backup_Finished's
                // DirectoryNotFoundError handler re-showed.
                Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                {
                    m_backupStatus.Visibility = Visibility.Collapsed;
                    m_cleanerStatus.Visibility = Visibility.Collapsed;
                }));
            }
        }

        private void m_automationLink_Click(object sender, MouseButtonEventArgs e)
        {
            // Forwards to the main window's automation handler.
            MainWindow.Handle.m_automation_Click(sender, e);
        }

        private void m_protocolButton_Click(object sender, RoutedEventArgs e)
        {
            // The protocol zip files sit next to the backup file's local path with a suffix added.
            // The PDF is tried before the text file, and if neither exists the click does nothing.
            string pdfFilepath = $"{m_cleaner.Backup.BackupFile.LocalPath}.pdf.zip";
            string txtFilepath = $"{m_cleaner.Backup.BackupFile.LocalPath}.txt.zip";

            if (File.Exists(pdfFilepath))
            {
                CleanProtocol.OpenZippedProtocol(pdfFilepath);
            }
            else if (File.Exists(txtFilepath))
            {
                CleanProtocol.OpenZippedProtocol(txtFilepath);
            }
        }

        private void m_showDeleteList_Click(object sender, MouseButtonEventArgs e)
        {
            // Lists the last cleaner's undeleted files in a modal dialog.
            StringList list = new StringList(m_cleaner.NotDeletedFiles);
            list.ShowDialog();
        }

        /// <summary>
        /// Handle Click on Restart Link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_restart_Click(object sender, MouseButtonEventArgs e)
        {
            // Only a Yes answer restarts the system.
            MessageBoxResult result = MessageBox.Show(App.Settings.GetTranslatedString("msg.restart.computer"), "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
                Utils.SystemRestart();
        }

        private void m_reclean_Click(object sender, MouseButtonEventArgs e)
        {
            // restartLinkClicked is true here, so the new search is not forced and waits at the
            // buttons.
            reclean(false, false, true);
        }

        /// <summary>
        /// Delegate for reclean. Set from the Resultform to reclean
        /// </summary>
        /// <param name="force">clean besure</param>
        public delegate void RecleanEventHandler(bool force, bool ignoreBrowser, bool startedByRecleanLinkClick = false);

        /// <summary>
        /// Restarts the scan from scratch. Clean is nulled and Force is set, unless the reclean
        /// link was clicked, so that Search_StatusChanged knows whether to clean on its own.
        /// </summary>
        private void reclean(bool force, bool ignoreBrowser = false, bool restartLinkClicked = false)
        {
            m_ignoreBrowser = ignoreBrowser;
            Clean = null;
            Force = true;
            if (restartLinkClicked) { Force = false; }
            // All control resets and the new search run on the UI thread. Dispatcher.Invoke blocks
            // a caller on another thread until the search has started.
            Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
            {
                m_buttons.Visibility = Visibility.Collapsed;
                m_status.Clear();
                m_cleanerStatus.Visibility = Visibility.Hidden;
                m_cleanerStatus_grid.Visibility = Visibility.Hidden;
                m_cleanerStatus.Clear();
                m_backupStatus.Visibility = Visibility.Hidden;
                m_backupStatus_grid.Visibility = Visibility.Hidden;
                m_backupStatus.Clear();
                m_doneInfo.Visibility = Visibility.Hidden;
                m_protocolButton.Visibility = Visibility.Hidden;
                // Assigning CurrentSearch raises CurrentSearchChanged, so init attaches
                // Search_StatusChanged to the new search before Start runs.
                CurrentSearch = new Search(Log.ErrorHandler, "WashAndGo", App.SHREDDER_LOCK, App.Settings.IsGermanLanguage);
                // Only exceptions the user has checked are passed to the search, as their text.
                CurrentSearch.SearchExceptions = App.Settings.SearchExceptions.Where(item => item.IsChecked).Select(item => item.Text).ToArray();
                CurrentSearch.ScanRegistry = App.Settings.ScanRegistry;
                CurrentSearch.Start();
            }));
        }

        /// <summary>
        /// Prepares and starts a scan for the view-model pipeline. force skips the process checks
        /// and the email blacklist, and it also arms automatic cleaning through Force.
        /// </summary>
        public static void StartScanning(string[] searchExceptions, bool force = false)
        {
            App.MainViewModel.CurrentState = WAndGoState.Scan;
            App.MainViewModel.HasProgressPercentage = false;

            // On the very first scan the init questions are shown and the flag is set, so they are
            // not shown again for that reason.
            if (App.Settings.InitDialogShowed == false)
            {
                App.Settings.DoInitQuestions = true;
                CheckInitQuestion();
                App.Settings.InitDialogShowed = true;
            }

            // CheckForRunningEmailClients only fills CloseEmailClient.IgnoredEmailCleanerIds,
            // while CheckForRunningBrowsers writes to the current search's temporary blacklist
            // directly.
            if (!force)
            {
                // Check for running email clients and ignore blacklisted entries
                CheckForRunningEmailClients();

                // Check for running browsers and ignore blacklisted entries
                CheckForRunningBrowsers();
            }
            CurrentSearch.SearchExceptions = searchExceptions;
            Force = force;
            CurrentSearch.ScanRegistry = App.Settings.ScanRegistry;

            if (!force)
            {
                // Mail ids collected by CheckForRunningEmailClients reach the search only here and
                // only when not forced.
                CurrentSearch.TemporaryBlacklistedIds.AddRange(CloseEmailClient.IgnoredEmailCleanerIds);
            }

            App.MainViewModel.HasProgressPercentage = true;
            // The handler is added to CurrentSearch on each call.
            CurrentSearch.StatusChanged += SearchStatusChanged;

            // The progress task starts before the search and loops until SearchStatusChanged sets
            // _minProgress to 100.
            Task.Run(() => UpdateProgress());

            CurrentSearch.Start(ThreadPriority.Normal);
        }

        /// <summary>
        /// Moves the bar one point per loop up to the current step's maximum. The sleep grows with
        /// how far the bar is into the band, so it rises quickly at first and slows as it nears the
        /// limit.
        /// </summary>
        private static void UpdateProgress()
        {
            var pValue = 0;
            int pInterval = 7000; // Genauigkeit (Je geringer Intervall, desto genauer erreicht die Progressbar das Ende der Scan-Phase wenn Scan zuende ist.)
            while (_minProgress != 100)
            {
                // The value is published before it is increased, so 0 is shown first.
                App.MainViewModel.ActualProgressPercentage = pValue;
                if (pValue < _maxProgress)
                {
                    pValue += 1;
                }
                var slowdown = 1.0;
                // If the bar is still below the step's minimum, from equals pValue and the
                // slowdown is 0, so it catches up without sleeping.
                int from = Math.Min(pValue, _minProgress);
                // Guards the division when the step has no span, such as SCANNING_FOR_REGISTRY_DATA where min
                // and max are both 99; the sleep then stays at the full interval.
                if (_maxProgress - from != 0)
                {
                    // Worked example for SCANNING_FOR_FILES, with a band of 70 to 85: at pValue 71
                    // the slowdown is 1/15, so the sleep is about 467 ms; at 84 it is 14/15, about
                    // 6533 ms; at 85 it is 1, a full 7000 ms, and the value no longer increases.
                    slowdown = (double)(pValue - from) / (double)(_maxProgress - from);
                }
                Thread.Sleep((int)Convert.ToInt32(pInterval * slowdown));
            }
        }

        private static void SearchStatusChanged(object sender, EventArgs e)
        {
            // Both bounds are reset first, so a step that no case matches gets a 0..0 band.
            _minProgress = 0;
            _maxProgress = 0;

            switch (GetCurrentRunningAction())
            {
                case ActionStep.INITIALIZE:
                    _minProgress = 0;
                    _maxProgress = 2;
                    break;
                case ActionStep.SCANNING_FOR_SYSTEM_INFOS:
                    _minProgress = 2;
                    _maxProgress = 3;
                    break;
                case ActionStep.SCANNING_FOR_DRIVES:
                    _minProgress = 3;
                    _maxProgress = 10;
                    break;
                case ActionStep.READING_DISK_INFORMATION:
                    _minProgress = 10;
                    _maxProgress = 22;
                    // A non-zero count of files and directories in the database moves disk reading
                    // to the wider 22..70 band.
                    if (CurrentSearch.NumberOfFilesAndDirsSavedInTheDatabase != 0L)
                    {
                        _minProgress = 22;
                        _maxProgress = 70;
                    }

                    break;
                case ActionStep.SCANNING_FOR_FILES:
                    _minProgress = 70;
                    _maxProgress = 85;
                    break;
                case ActionStep.SCANNING_FOR_DIRECTORIES:
                    _minProgress = 85;
                    _maxProgress = 90;
                    break;
                case ActionStep.SCANNING_FOR_FILE_CONTENT:
                    _minProgress = 90;
                    _maxProgress = 98;
                    break;
                case ActionStep.SCANNING_FOR_REGISTRY_KEYS:
                    _minProgress = 98;
                    _maxProgress = 99;
                    break;
                case ActionStep.SCANNING_FOR_REGISTRY_DATA:
                    _minProgress = 99;
                    _maxProgress = 99;
                    break;
            }

            // Set minProgress to 100 when search is finished (status = 2)
            if (CurrentSearch.Status == StatusTypes.Finished)
            {
                // Setting the minimum to 100 ends the UpdateProgress loop. The bar is hidden and
                // set to 100 here.
                _minProgress = 100;
                // Reset ActualProgressPercentage
                App.MainViewModel.HasProgressPercentage = false;
                App.MainViewModel.ActualProgressPercentage = _minProgress;
            }
        }

        private static ActionStep GetCurrentRunningAction()
        {
            // Takes the most recently registered running action, and any null on the path gives
            // INITIALIZE.
            return CurrentSearch?.ActionPerformer?.NotificationMediator?._runningActions?.LastOrDefault() ?? ActionStep.INITIALIZE;
        }

        /// <summary>
        /// Finds running mail clients and then either blacklists their ids for this scan or kills
        /// them, according to the saved action or the dialog's answer.
        /// </summary>
        private static void CheckForRunningEmailClients()
        {
            // One process snapshot is shared by all checks.
            Process[] proccesses = Process.GetProcesses();
            CheckProcesses checkOutlook = new CheckProcesses(CheckProcesses.OUTLOOK, proccesses);
            CheckProcesses checkThunderbird = new CheckProcesses(CheckProcesses.THUNDERBIRD, proccesses);
            // ReSharper disable once InconsistentNaming
            CheckProcesses checkWinMail = new CheckProcesses(CheckProcesses.WINMAIL, proccesses);
            CheckProcesses checkWinLMail = new CheckProcesses(CheckProcesses.WINLMAIL, proccesses);
            CheckProcesses checkOutlookExpress = new CheckProcesses(CheckProcesses.OUTLOOKEXPRESS, proccesses);

            // Outlook counts as blocking only when its API cannot be used. An exception during
            // that check leaves the value false, so a running Outlook then counts as blocking.
            bool useOutlookApi = false;
            try
            {
                useOutlookApi = OutlookCleaner.OutlookCleaner.Instance.IsOutlookApiUsable(
                    checkOutlook.IsRunning);
            }
            catch (Exception exception)
            {
                Log.Logger.Error("Problems with OutlookCleaner", exception);
            }
            // Nothing happens unless at least one blocking client runs.
            if (checkOutlook.IsRunning && !useOutlookApi ||
                checkThunderbird.IsRunning ||
                checkWinMail.IsRunning ||
                checkOutlookExpress.IsRunning ||
                checkWinLMail.IsRunning)
            {
                // Ignore running email clients as none is selected to clean.
                if (!ApplicationIdHepler.GetCleaningEmailsEnabled(Log.ErrorHandler))
                {
                    // With mail cleaning disabled, running clients are ignored and no ids are
                    // collected.
                    return;
                }
                // The saved action applies directly unless the dialog is enabled, in which case
                // the dialog's choice replaces it.
                CloseEmailClient.Actions action = App.Settings.EmailClientAction;
                if (App.Settings.ShowEmailClientActionDialog)
                {
                    CloseEmailClient frm = new CloseEmailClient
                    {
                        Thunderbird = checkThunderbird.IsRunning,
                        Outlook = checkOutlook.IsRunning && !useOutlookApi,
                        OeWinMail = checkWinMail.IsRunning ||
                            checkOutlookExpress.IsRunning ||
                            checkWinLMail.IsRunning,
                        Topmost = true
                    };
                    frm.ShowDialog();
                    action = frm.Action;
                }

                switch (action)
                {
                    case CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT:
                        // Only the ignore choice is written back to settings.
                        App.Settings.EmailClientAction = CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT;

                        if ((checkOutlook.IsRunning && !useOutlookApi) || 
                            checkThunderbird.IsRunning ||
                            checkWinMail.IsRunning ||
                            checkWinLMail.IsRunning ||
                            checkOutlookExpress.IsRunning)
                        {
                            // Ids from the Outlook, Thunderbird, WinMail and Outlook Express
                            // groups are gathered, each filtered through RemoveIgnoredByCleaner.
                            var ignoreIds = new System.Collections.Generic.List<long>();
                            ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OutlookIds()));
                            ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.InternetThunderbirdIds()));
                            ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.WinMailIds()));
                            ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OutlookExpressIds()));

                            // Clean temporary ignored Ids, add them later
                            CloseEmailClient.IgnoredEmailCleanerIds.Clear();
                            // The shared list was cleared first, so it holds only this run's ids
                            // before StartScanning adds them to the search.
                            foreach (long id in ignoreIds)
                            {
                                CloseEmailClient.IgnoredEmailCleanerIds.Add(id);
                            }
                        }
                        break;
                    case CloseEmailClient.Actions.CLOSE_EMAIL_CLIENT:
                        // Closing kills only the clients found running, with Outlook skipped
                        // whenever its API is usable.
                        if (checkOutlook.IsRunning && !useOutlookApi)
                            checkOutlook.Kill();
                        if (checkThunderbird.IsRunning)
                            checkThunderbird.Kill();
                        if (checkWinMail.IsRunning)
                            checkWinMail.Kill();
                        if (checkWinLMail.IsRunning)
                            checkWinLMail.Kill();
                        if (checkOutlookExpress.IsRunning)
                            checkOutlookExpress.Kill();
                        break;
                }
            }
        }

        /// <summary>
        /// Public; this adds the ids of running browsers to the current search's temporary
        /// blacklist or kills those browsers. Unlike the mail check, the chosen action is not
        /// written back to settings.
        /// </summary>
        public static void CheckForRunningBrowsers()
        {
            System.Collections.Generic.List<long> ignoreIds = new System.Collections.Generic.List<long>();
            Process[] proccesses = Process.GetProcesses();
            CheckProcesses checkChrome = new CheckProcesses(CheckProcesses.CHROME, proccesses);
            CheckProcesses checkIe = new CheckProcesses(CheckProcesses.INTERNETEXPLORER, proccesses);
            CheckProcesses checkFf = new CheckProcesses(CheckProcesses.FIREFOX, proccesses);
            CheckProcesses checkOpera = new CheckProcesses(CheckProcesses.OPERA, proccesses);
            CheckProcesses checkSafari = new CheckProcesses(CheckProcesses.SAFARI, proccesses);
            CheckProcesses checkEdge = new CheckProcesses(CheckProcesses.EDGE, proccesses);

            // Ids are collected only for browsers that are running, each filtered through
            // RemoveIgnoredByCleaner.
            if (checkChrome.IsRunning || checkIe.IsRunning || checkFf.IsRunning ||
                checkOpera.IsRunning || checkSafari.IsRunning || checkEdge.IsRunning)
            {
                if (checkChrome.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.ChromeIds()));

                if (checkIe.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.InternetExplorerIds()));

                if (checkFf.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.FirefoxIds()));

                if (checkOpera.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.OperaIds()));

                if (checkSafari.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.SafariIds()));

                if (checkEdge.IsRunning)
                    ignoreIds.AddRange(ApplicationIdHepler.RemoveIgnoredByCleaner(ApplicationIdHepler.EdgeIds()));

                // If filtering leaves no ids, the user is not asked and nothing is closed.
                if (ignoreIds.Count > 0)
                {
                    // IgnoreIDs found. 
                    CloseBrowser.Actions action = App.Settings.BrowserAction;
                    // The dialog, when enabled, overrides the saved BrowserAction for this run
                    // only.
                    if (App.Settings.ShowBrowserActionDialog)
                    {
                        // ask user
                        CloseBrowser frm = new CloseBrowser
                        {
                            Chrome = checkChrome.IsRunning,
                            InternetExplorer = checkIe.IsRunning,
                            FireFox = checkFf.IsRunning,
                            Opera = checkOpera.IsRunning,
                            Safari = checkSafari.IsRunning,
                            Edge = checkEdge.IsRunning
                        };
                        frm.ShowDialog();
                        action = frm.Action;
                    }
                    // Ignoring adds the ids to this search's temporary blacklist; closing kills
                    // each running browser instead.
                    switch (action)
                    {
                        case CloseBrowser.Actions.IgnoreBrowser:
                            // user want s to ignore browser
                            // temporary blacklist all browser.
                            CurrentSearch.TemporaryBlacklistedIds.AddRange(ignoreIds);
                            break;
                        case CloseBrowser.Actions.CloseBrowser:
                            if (checkChrome.IsRunning)
                                checkChrome.Kill();
                            if (checkIe.IsRunning)
                                checkIe.Kill();
                            if (checkFf.IsRunning)
                                checkFf.Kill();
                            if (checkOpera.IsRunning)
                                checkOpera.Kill();
                            if (checkSafari.IsRunning)
                                checkSafari.Kill();
                            if (checkEdge.IsRunning)
                                checkEdge.Kill();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the init questions modally. Only an OK result clears DoInitQuestions; any other
        /// result leaves it set, so the questions appear again at the next clean.
        /// </summary>
        private static void CheckInitQuestion()
        {
            if (App.Settings.DoInitQuestions)
            {
                InitQuestions dlg = new InitQuestions();
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    // ok: save information whether or not the questions must be done at the next start
                    // and deactive them from now on. Activate them whenever cleaner is startet.              
                    App.Settings.DoInitQuestions = false;
                }
            }
        }
    }
}
