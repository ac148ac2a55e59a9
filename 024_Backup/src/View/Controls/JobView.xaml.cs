/*
 * A WPF control that shows one backup job: its DataContext is the job, and the control registers
 * itself as "Self" so that XAML can also reach its own properties. The constructor subscribes to
 * the job's stage events. Each handler puts a localized text in ProgressString and moves Progress
 * into a fixed band: 5–6 while opening, 10–35 while scanning devices, 35–75 for files, 80–99 for
 * shadow copies and 100 when closing. The finish handler switches back to normal mode and calls
 * Update, which rebuilds the last-run text and the error-link visibility from Job. The error link
 * opens a dialog whose buttons clear, retry or report the stored exception.
 */
namespace Backup.View.Controls
{
    #region

    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Backup.Annotations;
    using Backup.View.Windows;
    using Backup.ViewModel.events;

    #endregion

    /// <summary>
    /// Interaction logic for JobView.xaml
    /// </summary>
    public partial class JobView : INotifyPropertyChanged
    {
        #region Fields

        private Color _backgroundColorNormal;

        private Color _backgroundColorHover;

        private Color _highlightColor;

        private double _spacing;

        private double _progress;

        private string _progressString;

        private Visibility _progressMode;

        private Visibility _normalMode;

        private string _lastBackupString;

        private Visibility _showErrorLink;

        private Visibility _showNormalInfo;

        /// <summary>
        /// Grows by 0.05 on each scan event and is capped at 25, so scanning alone can only move
        /// the bar from 10 to 35. The start handler resets it to 0 for every run.
        /// </summary>
        private double FakeDeviceprogressCounter;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised by the details click handler with this view as sender and null event arguments.
        /// </summary>
        public event EventHandler Details;

        public event EventHandler Restorer;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Only sets the two visibility flags. Job stays null and InitializeComponent is not
        /// called, so Update and the job event handlers can only work on instances built by the
        /// other constructor.
        /// </summary>
        public JobView()
        {
            SetProgressMode(false);
        }

        /// <summary>
        /// Merges the data with the JobView the XAML interfaces.
        /// </summary>
        public JobView([NotNull] BackupJob job)
        {
            // Job must be set before the event subscriptions and the Update call below, both of
            // which dereference it.
            Job = job;

            InitializeComponent();
            // Puts this control in its name scope as "Self". XAML bindings can then reach the
            // view's own properties even though DataContext points at the job.
            RegisterName("Self", this);
            DataContext = job;

            Job.Started += JobStartedEvent;
            Job.LoadBackupFiles += JobLoadBackupFilesEvent;
            Job.LoadDevice += JobLoadDeviceEvent;
            Job.ScanDevice += JobScanDeviceEvent;
            Job.FilesRemaining += JobFilesRemainingEvent;
            Job.CreateShadowCopys += JobCreateShadowCopysEvent;
            Job.ClosingBackup += JobClosingBackupEvent;
            Job.BackupShadowCopys += JobBackupShadowCopysEvent;
            Job.Finnish += Job_Finnish;

            // Fills LastBackupString and the error and normal-info visibilities before the control
            // is first shown.
            Update();
            SetProgressMode(false);
        }

        #endregion Constructors

        #region Properties

        public BackupJob Job { get; set; }

        public string LastBackupString
        {
            get
            {
                return _lastBackupString;
            }

            set
            {
                if (value == _lastBackupString)
                {
                    return;
                }
                _lastBackupString = value;
                OnPropertyChanged();
            }
        }

        public string ProgressString
        {
            get
            {
                return _progressString;
            }

            set
            {
                if (value == _progressString)
                {
                    return;
                }
                _progressString = value;
                OnPropertyChanged();
            }
        }

        public Visibility ProgressMode
        {
            get
            {
                return _progressMode;
            }

            set
            {
                if (value.Equals(_progressMode))
                {
                    return;
                }
                _progressMode = value;
                OnPropertyChanged();
            }
        }

        public Visibility NormalMode
        {
            get
            {
                return _normalMode;
            }

            set
            {
                if (value.Equals(_normalMode))
                {
                    return;
                }
                _normalMode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from Spacing and has no setter. Its change notification is raised from the
        /// Spacing setter.
        /// </summary>
        public Thickness ContainerMargin
        {
            get
            {
                return new Thickness(Spacing);
            }
        }

        public double Spacing
        {
            get
            {
                return _spacing;
            }

            set
            {
                if (value.Equals(_spacing))
                {
                    return;
                }
                _spacing = value;
                OnPropertyChanged();
                // Without this, bindings to ContainerMargin would keep the old thickness after
                // Spacing changes.
                OnPropertyChanged("ContainerMargin");
            }
        }

        public Color BackgroundColorNormal
        {
            get
            {
                return _backgroundColorNormal;
            }
            set
            {
                if (value.Equals(_backgroundColorNormal))
                {
                    return;
                }
                _backgroundColorNormal = value;
                OnPropertyChanged();
            }
        }

        public double Progress
        {
            get
            {
                return _progress;
            }

            set
            {
                if (value.Equals(_progress))
                {
                    return;
                }
                _progress = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Keeps the progress and normal panels mutually exclusive. Hidden, unlike Collapsed, still
        /// reserves layout space, so switching modes does not resize the control.
        /// </summary>
        public void SetProgressMode(bool progressMode)
        {
            ProgressMode = progressMode ? Visibility.Visible : Visibility.Hidden;
            NormalMode = progressMode ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Enters progress mode first and then validates the arguments. If e is not a
        /// StartRestoreEventArgs, or its RestoreProgressModel is null, it throws ArgumentException
        /// and the view stays in progress mode. Otherwise the model is given this view.
        /// </summary>
        public void StartRestoreHandler(object sender, EventArgs e)
        {
            SetProgressMode(true);
            // Built once and shared by both failure checks below.
            var exception = new ArgumentException(e + " is not a valid StartRestoreEventArgs");
            var args = e as StartRestoreEventArgs;
            if (args == null)
            {
                throw exception;
            }
            var model = args.RestoreProgressModel;
            if (model == null)
            {
                throw exception;
            }
            model.View = this;
        }

        private void JobStartedEvent(object sender, EventArgs e)
        {
            ProgressString = App.CurrentLanguage.JobView_Open;
            Progress = 5;
            SetProgressMode(true);
            FakeDeviceprogressCounter = 0;
        }

        private void JobLoadBackupFilesEvent(BackupJob sender)
        {
            Progress = 6;
            ProgressString = App.CurrentLanguage.JobView_Starting;
        }

        private void JobLoadDeviceEvent(BackupJob sender, string device)
        {
            ProgressString = string.Format(App.CurrentLanguage.JobView_Loading, device);
            // Math.Max keeps the bar from moving backwards if a later event has already pushed it
            // past 10.
            Progress = Math.Max(10, Progress);
        }

        private void JobScanDeviceEvent(BackupJob sender, string device, ulong offset, ulong count)
        {
            ProgressString = App.CurrentLanguage.JobView_ScanDevice + device;
            // The bar only moves forward. After 100 scan events the counter is 5, so the next
            // event shows at least 15.
            Progress = Math.Max(Progress, 10 + FakeDeviceprogressCounter);
            FakeDeviceprogressCounter = Math.Min(25, FakeDeviceprogressCounter + 0.05);
        }

        private void JobFilesRemainingEvent(BackupJob sender, int offset, int count)
        {
            // The remaining count is count − offset, passed as a float so that large values get
            // the millions format.
            ProgressString = string.Format(App.CurrentLanguage.JobView_FilesRemaining, FormatFileRemaining(count - offset));
            // Maps file progress onto 35–75: offset 500 of count 1000 gives 35 + 40·0.5 = 55. The
            // 40.0 forces floating division, and Math.Max(1, count) avoids dividing by zero when
            // count is 0.
            Progress = 35 + 40.0 * offset / Math.Max(1, count);
        }

        /// <summary>
        /// Values above one million are shown in millions with two decimals plus "Mio.", so
        /// 2,500,000 becomes "2.50 Mio." with the current culture's decimal separator. Smaller
        /// values are printed as they are.
        /// </summary>
        private static string FormatFileRemaining(float value)
        {
            if (value > 1e6f)
            {
                return string.Format("{0} Mio.", (value / 1e6f).ToString("0.00"));
            }
            return string.Format("{0}", value);
        }

        private void JobCreateShadowCopysEvent(BackupJob sender, long count)
        {
            ProgressString = App.CurrentLanguage.JobView_OpenShadowCopy;
            Progress = 80;
        }

        private void JobBackupShadowCopysEvent(BackupJob sender, long offset, long count)
        {
            ProgressString = App.CurrentLanguage.JobView_BackupShadowCopy;
            // Maps shadow-copy progress onto 80–99: offset 50 of 100 gives 89.5. Math.Max(1L,
            // count) guards against a zero count.
            Progress = 80 + 19.0 * offset / Math.Max(1L, count);
        }

        private void JobClosingBackupEvent(BackupJob sender)
        {
            ProgressString = App.CurrentLanguage.JobView_Closing;
            Progress = 100;
        }

        /// <summary>
        /// Clears the progress display and returns to normal mode. Update then shows the new
        /// last-run time or the error link left by this run.
        /// </summary>
        private void Job_Finnish(object sender, EventArgs e)
        {
            Progress = 0;
            ProgressString = "";
            SetProgressMode(false);
            Update();
        }

        private void Update()
        {
            string lastRun;
            // LastRun values not later than this fixed cutoff are treated as "never run" and shown
            // as an empty string.
            if (Job.LastRun > new DateTime(2000, 1, 1, 1, 1, 1))
            {
                // Converted to local time and formatted as day.month.year hour:minute.
                lastRun = Job.LastRun.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            }
            else
            {
                lastRun = "";
            }
            LastBackupString = lastRun;

            // ShowErrorLink and ShowNormalInfo are always set as an opposite pair: the link is
            // shown only while the job holds a stored exception.
            if (Job.LastException == null)
            {
                ShowErrorLink = Visibility.Collapsed;
                ShowNormalInfo = Visibility.Visible;
                return;
            }
            ShowErrorLink = Visibility.Visible;
            ShowNormalInfo = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the wait cursor for the duration of the synchronous Start call, then refreshes the
        /// last-run and error display.
        /// </summary>
        private void m_startButton_Click(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Wait;
            Job.Start(false, false);
            Update();
            Cursor = Cursors.Arrow;
        }

        private void m_openRestore_Click(object sender, MouseButtonEventArgs e)
        {
            if (Restorer != null)
            {
                Restorer(this, null);
            }
        }

        private void m_details_Click(object sender, MouseButtonEventArgs e)
        {
            if (Details != null)
            {
                Details(this, null);
            }
        }

        /// <summary>
        /// Cancels the job under a wait cursor and then collapses the close button.
        /// </summary>
        private void m_closeButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Wait;
            Job.Cancel();
            Cursor = Cursors.Arrow;
            m_closeButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Offers OK and Renew for the three listed exception types, and Report and OK for any
        /// other type. Any exception thrown here, including a null LastException, is shown in a
        /// plain message box instead of propagating.
        /// </summary>
        private void m_errorLink_Click(object sender, EventArgs e)
        {
            try
            {
                // The stored type is compared as a full type-name string; the '+' marks a nested
                // type, as in reflection names.
                if (Job.LastException.Type == "System.IO.IOException"
                    || Job.LastException.Type == "System.IO.DirectoryNotFoundException"
                    || Job.LastException.Type == "Backup.BackupJob+Disk+BadDiskException")
                {
                    MsgBox.Show(
                        Job.LastException.Message,
                        "",
                        new[]
                        {
                            new MsgBox.CustomButton { Text = App.CurrentLanguage.MsgBox_OK, Click = m_error_OK_Click },
                            new MsgBox.CustomButton { Text = App.CurrentLanguage.MsgBox_Renew, Click = m_renew_Click }
                        });
                }
                else
                {
                    MsgBox.Show(
                        Job.LastException.Message,
                        "",
                        new[]
                        {
                            new MsgBox.CustomButton { Text = App.CurrentLanguage.JobView_Report, Click = m_report_Click },
                            new MsgBox.CustomButton { Text = App.CurrentLanguage.MsgBox_OK, Click = m_error_OK_Click }
                        });
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Retries only when Worker reports no running job. It first clears and saves the stored
        /// error and refreshes the view, then starts the job with true as the second argument,
        /// unlike the start button. Otherwise it only shows a "job is running" message.
        /// </summary>
        private void m_renew_Click(object sender, RoutedEventArgs e)
        {
            if (Worker.GetRunningJob() == null)
            {
                Job.LastException = null;
                App.SaveJobs();
                Update();
                Job.Start(false, true);
                return;
            }
            MsgBox.Show(App.CurrentLanguage.JobView_AJobIsRunning, 0, 0);
        }

        /// <summary>
        /// Dismissing the error clears it, persists all jobs and hides the error link. Any failure
        /// in doing so is shown in a message box.
        /// </summary>
        private void m_error_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Job.LastException = null;
                App.SaveJobs();
                Update();
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, 0, 0);
            }
        }

        private void m_report_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The error is handed to the bug reporter before it is cleared, so the report
                // still sees the stored exception.
                App.BugReporter.Show(Job.LastException.ToException());
                Job.LastException = null;
                App.SaveJobs();
                Update();
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Cancels the job first, then asks two questions. Any answer other than true to the first
        /// one, including null, aborts. The answer to the second one decides only whether the
        /// backup file is deleted.
        /// </summary>
        private void DeleteHandler(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Wait;
            Job.Cancel();
            Cursor = Cursors.Arrow;

            var result = MsgBox.Show(
                App.CurrentLanguage.BackupView_DeleteJob,
                App.CurrentLanguage.BackupView_DeleteJobTitle,
                MsgBox.Buttons.YesNo,
                0,
                0);
            if (result != true)
            {
                return;
            }

            result = MsgBox.Show(
                App.CurrentLanguage.BackupView_DeleteBackup,
                App.CurrentLanguage.BackupView_DeleteBackupTitle,
                MsgBox.Buttons.YesNo,
                0,
                0);
            // Only an explicit false from the second dialog queues deletion of the file at
            // Job.GetPath(); true or null keep the file.
            if (result == false)
            {
                ThreadPool.QueueUserWorkItem(
                    state =>
                    {
                        try
                        {
                            File.Delete(Job.GetPath());
                        }
                        catch
                        {
                            // After a failed delete it waits ten seconds on the pool thread and
                            // tries once more. A second failure is swallowed.
                            Thread.Sleep(10000);
                            try
                            {
                                File.Delete(Job.GetPath());
                            }
                            catch
                            {
                                Thread.Sleep(10000);
                            }
                        }
                    });
            }

            // Runs whatever the second dialog returned, so the job is always removed and the job
            // list saved once the first dialog is confirmed.
            App.Jobs.Remove(Job);
            App.SaveJobs();
        }

        public void ShowSuccess()
        {
            // Dispatcher.Invoke runs the dialog on the control's UI thread and waits for it, so
            // this method can be called from a worker thread.
            Dispatcher.Invoke(
                (ThreadStart)
                (() => MsgBox.Show(
                    App.CurrentLanguage.RestoreViewer_Ready,
                    App.CurrentLanguage.RestoreViewer_Ready,
                    MsgBox.Buttons.Ok,
                    350,
                    200)));
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null dereference. CallerMemberName supplies the calling
            // property's name.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods

        public Color BackgroundColorHover
        {
            get
            {
                return _backgroundColorHover;
            }
            set
            {
                if (value.Equals(_backgroundColorHover))
                {
                    return;
                }
                _backgroundColorHover = value;
                OnPropertyChanged();
            }
        }

        public Color HighlightColor
        {
            get
            {
                return _highlightColor;
            }
            set
            {
                if (value.Equals(_highlightColor))
                {
                    return;
                }
                _highlightColor = value;
                OnPropertyChanged();
            }
        }

        public Visibility ShowErrorLink
        {
            get
            {
                return _showErrorLink;
            }

            set
            {
                if (value == _showErrorLink)
                {
                    return;
                }
                _showErrorLink = value;
                OnPropertyChanged();
            }
        }

        public Visibility ShowNormalInfo
        {
            get
            {
                return _showNormalInfo;
            }

            set
            {
                if (value == _showNormalInfo)
                {
                    return;
                }
                _showNormalInfo = value;
                OnPropertyChanged();
            }
        }
    }
}
