/*
 * Runs automatic cleaning in the background from two triggers. One is a ProcessWatcher that
 * reports closed programs. The other is a one-minute timer that starts a full clean once the last
 * clean is more than eight hours old. For closed programs, a thread-pool worker builds the
 * matching application nodes and sets up a quick search limited to them, asking the user first on
 * the UI thread unless forced; when the search finishes, it either backs up and then cleans or
 * cleans directly. Start and Stop switch both triggers together, and IsRunning reports only the
 * watcher's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using GuiUtils;
using Timer = System.Timers.Timer;

namespace WashAndGo
{
    public class BackgroundCleaner
    {

        #region Construction

        /// <summary>
        /// Field initializers have already created m_watcher and m_longTimer, so both can be wired
        /// here. The timer stays disabled until Start; since a System.Timers.Timer repeats by
        /// default, Elapsed then fires every minute on a thread-pool thread.
        /// </summary>
        public BackgroundCleaner()
        {
            m_watcher.ProcessesClosed += m_watcher_ProcessesClosed;

            m_longTimer.Enabled = false;
            m_longTimer.Elapsed += m_longTimer_Elapsed;
        }


        /// <summary>
        /// Receives the programs that just closed. Each listed browser adds its own application
        /// nodes and sets the silverlight flag; Outlook and Thunderbird add only their own nodes.
        /// Example: Processes.Chrome and Processes.Outlook closing together gives the Chrome nodes,
        /// the Outlook nodes, and then one batch from GetSilverlightCookies, and apps holds two
        /// names for the messages.
        /// </summary>
        private void m_watcher_ProcessesClosed(object sender, List<ProcessWatcher.Processes> e)
        {
            // The work runs on a thread-pool thread, so the watcher's event returns at once. Any
            // exception inside ends this run in the outer catch without cleaning.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    List<WashAndGo.Api.Results.ResultTree.IResultTreeNode> s = new List<WashAndGo.Api.Results.ResultTree.IResultTreeNode>();

                    List<string> apps = new List<string>();
                    

                    bool silverlight = false;
                    // The checks are independent and each appends to s and apps, so several
                    // programs closing together give one combined search.
                    if(e.Contains(ProcessWatcher.Processes.Chrome)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetChrome(Log.ErrorHandler));
                        silverlight = true;

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.Chrome));
                    }
                    if(e.Contains(ProcessWatcher.Processes.InternetExplorer)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetInternetExplorer(Log.ErrorHandler));
                        silverlight = true;
                        
                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.InternetExplorer));
                    }
                    if(e.Contains(ProcessWatcher.Processes.FireFox)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetFirefox(Log.ErrorHandler));
                        silverlight = true;

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.FireFox));
                    }
                    if(e.Contains(ProcessWatcher.Processes.Opera)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetOpera(Log.ErrorHandler));
                        silverlight = true;

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.Opera));
                    }
                    if(e.Contains(ProcessWatcher.Processes.Safari))
                    {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetSafari(Log.ErrorHandler));
                        silverlight = true;

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.Safari));
                    }
                    if(e.Contains(ProcessWatcher.Processes.Outlook)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetOutlook(Log.ErrorHandler));

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.Outlook));
                    }
                    if(e.Contains(ProcessWatcher.Processes.Thunderbird)) {
                        s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetThunderbird(Log.ErrorHandler));

                        apps.Add(ProcessWatcher.ProcessesToString(ProcessWatcher.Processes.Thunderbird));
                    }

                    // Process kinds without a branch above add nothing, so an event holding none
                    // of them ends here with no dialog and no search.
                    if(s.Count > 0) {

                        if(silverlight) {
                            // Added once after all programs, however many browsers closed.
                            s.AddRange(WashAndGo.Api.Results.ResultTree.ApplicationIdHepler.GetSilverlightCookies(Log.ErrorHandler));
                        }
                          
                        WashAndGo.Api.Search search = new WashAndGo.Api.Search(Log.ErrorHandler, "WashAndGo", App.SHREDDER_LOCK, App.Settings.IsGermanLanguage);
                        search.OnlySearchTheseApplications = s;
                        // Only the exception entries the user has checked in settings are passed,
                        // as their text.
                        search.SearchExceptions = App.Settings.SearchExceptions.Where(item => item.IsChecked).Select(item => item.Text).ToArray();
                        search.ScanRegistry = false;
                        search.QuickSearch = true;

                        // Attached before Start so the completion event cannot be missed. With
                        // backups on, the chain is search, then backup, then clean; otherwise the
                        // search creates the cleaner directly. Both paths end in cleaner_Finished.
                        search.Finished += (gj, gi) =>
                            {
                                if(App.Settings.UseBackups) {
                                    WashAndGo.Api.Backup backup = search.CreateBackup();

                                    // Set by DirectoryNotFoundError. If that event has fired
                                    // before the backup's Finished, no cleaner is created for this
                                    // run.
                                    bool haserror = false;
                                    backup.Finished += (p, y) =>
                                    {
                                        if(!haserror) {
                                            WashAndGo.Api.Cleaner cleaner = backup.CreateClean(App.Settings.DeleteMethod, App.Settings.ProtocolsType, App.Settings.IsGermanLanguage);

                                            cleaner.Finished += cleaner_Finished;

                                            cleaner.Start();
                                        }
                                    };
                                    backup.DirectoryNotFoundError += (by, @do) =>
                                        {
                                            haserror = true;
                                            System.Windows.Forms.MessageBox.Show(App.Settings.GetTranslatedString("msg.no.backupfolder"));
                                        };

                                    backup.Start();
                                } else {

                                    WashAndGo.Api.Cleaner cleaner = search.CreateClean(App.Settings.DeleteMethod, App.Settings.ProtocolsType, App.Settings.IsGermanLanguage);

                                    cleaner.Finished += cleaner_Finished;

                                    cleaner.Start();
                                }


                            };

                        // Without forced cleaning the user is asked first, and the search below
                        // only starts when the user agrees. Invoke
                        // blocks this worker until the dialog closes, because dialogs must run on
                        // the UI thread.
                        bool proceed = true;
                        if(!App.Settings.AutoCleaningForce) {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                                                                  {
                                                                                      proceed = WashAndGo.Dialog.ForceClean.Ask(
                                                                                          string.Format(
                                                                                              App.Settings.GetTranslatedString
                                                                                                  ("msg.want.to.clean.programs"),
                                                                                              apps.ToArray().ListToText())
                                                                                          );
                                                                                  });    
                        }
                        

                        // On refusal the prepared search is dropped without being started, so its
                        // Finished handler never runs.
                        if(!proceed) return;

                        search.Start();

                        // The 30-second balloon (30,000 ms) appears right after Start returns,
                        // while the search may still be running.
                        if(App.Settings.ShowBalloonTips) {
                            App.TrayIcon.ShowBalloonTip(
                                (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
                                App.Settings.GetTranslatedString("msgtitle.trashpolice"),
                                string.Format(App.Settings.GetTranslatedString("msg.cleaning.program"), apps.ToArray().ListToText()),
                                System.Windows.Forms.ToolTipIcon.Info);    
                        }

                        
                    }

                }
                catch
                {
                }
            });

        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Reached from both the backup path and the direct path. The sender is the cleaner that
        /// raised the event; its clean protocol is created and saved, and then a 3-second balloon
        /// (3,000 ms) reports completion if balloon tips are enabled.
        /// </summary>
        private void cleaner_Finished(object sender, EventArgs e)
        {
            (sender as WashAndGo.Api.Cleaner).CreateCleanProtocol().Save();

            if(App.Settings.ShowBalloonTips) {
                App.TrayIcon.ShowBalloonTip(
                    (int)TimeSpan.FromSeconds(3).TotalMilliseconds,
                    App.Settings.GetTranslatedString("msgtitle.trashpolice"),
                    App.Settings.GetTranslatedString("msgtitle.backgroundclean.done"),
                    System.Windows.Forms.ToolTipIcon.Info);    
            }
        }

        /// <summary>
        /// Checked on every tick. Example: a LastClean of 08:00 makes the time test true from just
        /// after 16:00. The clean is also skipped while Main.Clean is null.
        /// </summary>
        private void m_longTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            if(App.Settings.LastClean.AddHours(8) < DateTime.Now && WashAndGo.Forms.Cleaner.Main.Clean != null) {
                // With AutoCleaningForce set the clean runs without asking; otherwise the user
                // is asked first.
                bool clean = true;
                // Stopped while the dialog may be open, so later ticks cannot raise more prompts
                // on top of it.
                m_longTimer.Stop();
                try {
                if(!App.Settings.AutoCleaningForce) {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                                                          {
                                                                              if(!WashAndGo.Dialog.ForceClean.Ask(App.Settings.GetTranslatedString("msg.want.to.clean")))
                                                                                  clean = false;
                                                                          });     
                }

                } finally {
                    // Restarted only while the watcher still runs, so a Stop called in the
                    // meantime is not undone. The restart comes before Clean is called, so ticks
                    // resume while the clean is running.
                    if(IsRunning) m_longTimer.Start();
                }

                if(clean) {
                    try
                    {
                        WashAndGo.Forms.Cleaner.Main.Clean(true, true, false);

                        if(App.Settings.ShowBalloonTips) {

                            App.TrayIcon.ShowBalloonTip((int)TimeSpan.FromSeconds(30).TotalMilliseconds,
                                                        App.Settings.GetTranslatedString("msgtitle.trashpolice"),
                                                        App.Settings.GetTranslatedString("msg.auto.clean"),
                                                        System.Windows.Forms.ToolTipIcon
                                                            .Info);
                        }
                    }
                    catch
                    {
                    }
                }
                
            }

        }
        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Its ProcessesClosed event drives cleaning after programs close, and its running state is
        /// the one IsRunning reports.
        /// </summary>
        private ProcessWatcher m_watcher = new ProcessWatcher();

        public bool IsRunning {
            get {
                return m_watcher.IsRunning;
            }
        }

        public void Start()
        {
            // A second Start while the watcher runs does nothing; the timer's own state is not
            // checked separately.
            if(!IsRunning) {
                m_watcher.Start();
                m_longTimer.Start();
            }
        }

        public void Stop()
        {
            // Stops both unconditionally. The timer handler's finally block checks IsRunning, so
            // it will not restart the timer after this.
            m_watcher.Stop();
            m_longTimer.Stop();
        }

        /// <summary>
        /// Interval of 60,000 ms, from TimeSpan.FromMinutes(1).
        /// </summary>
        private Timer m_longTimer = new Timer(TimeSpan.FromMinutes(1).TotalMilliseconds);

        #endregion Public Properties
    }
}
