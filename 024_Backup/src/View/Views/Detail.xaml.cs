/*
 * Shows one backup job's details. The constructor fills in the interval, path and size straight
 * away. If the backup file exists, it then reads the backup's index on a thread-pool thread and
 * posts the last-run time and password status back to the UI thread. Editing reopens the job in
 * the backup wizard; when the wizard finishes, this view returns, NaviBack leaves the details and
 * all jobs are saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Backup.Api;
using GuiUtils;
using System.Windows.Controls;

namespace Backup.View.Views
{
    public partial class Detail : UserControl
    {   
        private FormSwitcher m_formSwitcher;

        public Detail(BackupJob job, FormSwitcher formSwitcher)
        {
            Job = job;
            m_formSwitcher = formSwitcher;

            // The job itself is the data source for the view's bindings.
            DataContext = job;

            InitializeComponent();

            m_interval.Text = IntervalSelection.IntervalTypeToString(Job.Interval);

            try
            {
                m_path.Text = Job.GetPath();
            }
            catch (DirectoryNotFoundException)
            {
                // When the volume cannot be resolved, the path is shown as the volume serial
                // number in braces, a colon and the stored sub-path.
                m_path.Text = "{" + Job.VolumeSerialNumber + "}:" + Job.SubPath;
            }

            try
            {
                FileInfo file = new FileInfo(Job.GetPath());
                float size;
                size = size = file.Length;
                float kbSize = size / 1024;
                float mbSize = kbSize / 1024;
                float gbSize = mbSize / 1024;

                // Picks the largest unit whose value exceeds one: 1,572,864 bytes gives 1536 KB
                // and 1.5 MB, so '1.50 MB' is shown; exactly 1024 bytes gives 1 KB, which is not
                // greater than one, so '1024 Bytes' is shown.
                if (gbSize > 1)
                {
                    m_size.Text = string.Format("{0:0.00} GB", gbSize);
                }
                else if (mbSize > 1)
                {
                    m_size.Text = string.Format("{0:0.00} MB", mbSize);
                }
                else if (kbSize > 1)
                {
                    m_size.Text = string.Format("{0:0.00} KB", kbSize);
                }
                else
                {
                    m_size.Text = string.Format("{0} Bytes", size);
                }
            }
            catch
            {
                // Any failure in resolving the path or reading the file shows the localized
                // unknown text instead of a size.
                m_size.Text = App.CurrentLanguage.BackupView_Unknown;
            }

            try
            {
                // The index is read only when the backup file exists; any exception here leaves
                // the last-run and password fields unset.
                if (File.Exists(job.GetPath()))
                    getBackups();
            }
            catch
            { }
        }

        private void getBackups()
        {
            // Opening the backup and reading its index run off the UI thread; both control updates
            // are marshalled back with Dispatcher.Invoke.
            ThreadPool.QueueUserWorkItem((c) =>
            {
                try
                {
                    using (Restorer restore = new Restorer(Job.GetPath()))
                    {
                        var parts = restore.Index.GetBackupParts();

                        if (parts.Count > 0)
                        {
                            Dispatcher.Invoke(new ThreadStart(() =>
                            {
                                m_lastRun.Text = parts.First().Created.ToLocalTime().ToString();
                            }));
                        }

                        // Invoke waits until the UI thread has run the delegate, so the restorer
                        // is still open when this lambda reads its index.
                        Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            if (restore.Index.IsProtected)
                            {
                                m_password.Text = App.CurrentLanguage.BackupView_Yes;
                            }
                            else
                            {
                                m_password.Text = App.CurrentLanguage.BackupView_No;
                            } 
                        }));
                    }
                }
                catch (Exception)
                {
                    // We dont care
                }

                Dispatcher.Invoke(new ThreadStart(() => { }));
            });
        }

        public event EventHandler NaviBack;

        public BackupJob Job { get; private set; }

        private void backArrow_Back(object sender, MouseButtonEventArgs e)
        {
            // Raised with null event arguments; nothing happens when no handler is attached.
            if (NaviBack != null) 
                NaviBack(this, null);
        }

        private void m_editButton_Click(object sender, MouseButtonEventArgs e)
        {
            var wizard = new BackupWizard(m_formSwitcher, Job, true);
            wizard.Ready += (c, result) =>
            {
                // Close edit form
                m_formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);

                // Close the detail form
                if (NaviBack != null)
                    NaviBack(this, null);

                // Save jobs
                App.SaveJobs();
            };

            wizard.Start();
        }
    }
}
