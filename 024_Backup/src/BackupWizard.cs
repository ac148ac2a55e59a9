/*
 * Runs the multi-page dialog that builds a new backup job or edits an existing one. The
 * constructor fills one shared BackupPlanModel with fixed disks and file-type groups, creates five
 * pages bound to that model, and wires each page's NaviBack and Ready events. The FormSwitcher
 * then moves through CreateBackup, PasswordSetter (new jobs only), IntervalSelection, and then
 * DetectUSB or SaveAs. Each Ready handler writes its page's result into the same BackupJob. The
 * wizard's Ready event fires with canceled=true if the user backs out of the first page, and with
 * false once a target is chosen.
 */
using DeviceNotificationService;
using System;
using System.Collections.Generic;
using System.Linq;
using GuiUtils;
using System.Windows.Controls;
using IO = System.IO;
using Backup.View.Controls;
using Backup.View.Views;
using Backup.ViewModel;
using System.Security.Cryptography;

namespace Backup
{
    class BackupWizard
    {
        /// <summary>
        /// The canceled flag is true only when the user goes Back from the first page; ready()
        /// raises it with false once the job has a target.
        /// </summary>
        public delegate void BackupWizardReadyEventHandler(object sender, bool canceled);
        public event BackupWizardReadyEventHandler Ready;
        private FormSwitcher m_formSwitscher;
        private CreateBackup m_createBackup;
        private IntervalSelection m_intervalSelection;
        private SaveAs m_saveAs;
        private DetectUSB m_detectUSB;
        private PasswordSetter m_password;

        /// <summary>
        /// Only checkPath reads this; in edit mode an existing file at the job's path is kept.
        /// </summary>
        public bool EditMode { get; private set; }
        public BackupJob Job { get { return m_job; } }


        private readonly BackupPlanModel _model;
        /// <summary>
        /// True only when the constructor got no job; it decides whether the password page sits
        /// between the first page and the interval page, in both directions.
        /// </summary>
        private bool m_newJob;
        private BackupJob m_job;

        public BackupWizard(FormSwitcher formSwitscher, BackupJob job = null, bool editMode = false)
        {
            this.EditMode = editMode;
            m_formSwitscher = formSwitscher;

            _model = new BackupPlanModel();

            // Only fixed drives are offered. Utils.GetDisks may first run a disk check on NTFS
            // volumes it has not seen before.
            foreach (var disk in Utils.GetDisks()
                .Where(logicalDisk => logicalDisk.DriveType == LogicalDisk.DriveTypes.Fixed))
            {
                _model.Disks.Add(disk);
            }

            _model.MultiMediaTypes.Add(FileType.GetMusic());
            _model.MultiMediaTypes.Add(FileType.GetVideos());
            _model.MultiMediaTypes.Add(FileType.GetGraphics());

            _model.OfficeFileTypes.Add(FileType.GetWord());
            _model.OfficeFileTypes.Add(FileType.GetExcel());
            _model.OfficeFileTypes.Add(FileType.GetPowerpoint());
            _model.OfficeFileTypes.Add(FileType.GetMail());

            // These are the user-defined types that Settings loads and keeps on first access.
            foreach (FileType item in Settings.FILE_TYPES)
            {
                _model.IndividualFileTypes.Add(item);
            }

            // All pages share this one model instance, so values set on one page are visible to
            // the others.
            m_createBackup = new CreateBackup { DataContext = _model };
            m_intervalSelection = new IntervalSelection { DataContext = _model };
            m_saveAs = new SaveAs { DataContext = _model };
            m_detectUSB = new DetectUSB { DataContext = _model };
            this.m_password =  new PasswordSetter { DataContext = _model };

            // A new job gets a generated name, an empty BackupJob and no interval. An existing job
            // preloads the first page and the interval page from its stored values.
            if (job == null)
            {
                _model.Name = GetDefaultBackupPlanName();
                m_newJob = true;
                m_job = new BackupJob();
                m_intervalSelection.Result = IntervalTypes.None;
            }
            else
            {
                _model.Name = job.Name;
                m_job = job;
                m_createBackup.Set(Job.Disks, Job.StaticFiles);
                m_intervalSelection.Result = Job.Interval;
            }

            // Leaving the first page backwards ends the wizard as canceled.
            m_createBackup.NaviBack += delegate(object c, EventArgs d)
            {
                if (Ready != null)
                    Ready(this, true);
            };

            // The Back targets mirror the forward path, so a new job returns to the password page
            // and an edited one to the first page.
            m_intervalSelection.NaviBack += delegate(object c, EventArgs d)
            {
                if (m_newJob)
                    m_formSwitscher.ShowForm(m_password, FormSwitcher.MoveingTypes.Back);
                else
                    m_formSwitscher.ShowForm(m_createBackup, FormSwitcher.MoveingTypes.Back);
            };

            m_saveAs.NaviBack += delegate(object c, EventArgs d)
            {
                m_formSwitscher.ShowForm(m_intervalSelection, FormSwitcher.MoveingTypes.Back);
            };

            // DetectUSB and SaveAs are both reached only from the interval page, so both go back
            // there.
            m_detectUSB.NaviBack += delegate(object c, EventArgs d)
            {
                m_formSwitscher.ShowForm(m_intervalSelection, FormSwitcher.MoveingTypes.Back);
            };

            m_password.NaviBack += delegate(object c, EventArgs d)
            {
                m_formSwitscher.ShowForm(m_createBackup, FormSwitcher.MoveingTypes.Back);
            };

            m_createBackup.Ready += new CreateBackup.CreateBackupEventHandler(m_createBackup_Ready);
            m_intervalSelection.Ready += new EventHandler(m_intervalSelection_Ready);
            m_detectUSB.Ready += new DetectUSB.DetectUSBReady(m_detectUSB_Ready);
            m_saveAs.Ready += new SaveAs.SaveAsEventHandler(m_saveAs_Ready);
            m_password.Ready += new PasswordSetter.PasswordEventHandler(m_password_Ready);
        }


        /// <summary>
        /// Counts up from 1 until the formatted name matches no existing job. For example, if the
        /// names for 1 and 2 are taken, the name for 3 is returned. The language string must
        /// contain a {0} placeholder, or every try yields the same text.
        /// </summary>
        static string GetDefaultBackupPlanName()
        {
            string name;
            int i = 0;
            do
            {
                i++;
                name = string.Format(App.CurrentLanguage.CreateBackup_StandardBackupName, i);
            }
            while (App.Jobs.Where(item => item.Name == name).Count() != 0);

            return name;
        }

        /// <summary>
        /// Nothing is shown until this is called, so the event wiring in the constructor is already
        /// in place when the first page appears.
        /// </summary>
        public void Start()
        {
            m_formSwitscher.ShowForm(m_createBackup);
        }

        void m_createBackup_Ready(object sender, List<BackupJob.Disk> disks, List<string> files)
        {
            foreach (string file in files)
            {
                Console.WriteLine("file: " + file);
            }
            foreach (BackupJob.Disk disk in disks)
            {
                Console.WriteLine("on disk " + disk.Device);

                foreach (string fileType in disk.FileTypes)
                {
                    Console.WriteLine(fileType);
                }

                foreach (string dir in disk.Dirs)
                {
                    Console.WriteLine(dir);
                }
            }
            // The lists are replaced on every pass, so going back and forward again overwrites the
            // earlier choice instead of adding to it.
            Job.Disks = disks;
            Job.StaticFiles = files;

            if (m_newJob)
                m_formSwitscher.ShowForm(m_password);
            else
                m_formSwitscher.ShowForm(m_intervalSelection);
        }

        void m_password_Ready(object sender, string password)
        {
            // The name is copied from the model only on this page, and this page is reached only
            // for new jobs.
            Job.Name = _model.Name;
            Job.Password = password;
            m_formSwitscher.ShowForm(m_intervalSelection);
        }

        void m_intervalSelection_Ready(object sender, EventArgs e)
        {
            // The interval is stored before branching, so both follow-up pages see it on the job.
            Job.Interval = m_intervalSelection.Result;

            if (m_intervalSelection.Result == IntervalTypes.Detection)
            {
                m_formSwitscher.ShowForm(m_detectUSB);
            }
            else
            {
                try
                {
                    // The job's current path is reused when it has one. A blank path, or a
                    // DirectoryNotFoundException from GetPath, falls back to the default under
                    // C:\.
                    m_saveAs.Path = String.IsNullOrWhiteSpace(Job.GetPath()) ? GetDefaultPath() : Job.GetPath();
                }
                catch (IO.DirectoryNotFoundException)
                {
                    m_saveAs.Path = GetDefaultPath();
                }
                m_formSwitscher.ShowForm(m_saveAs);
            }
        }

        private string GetDefaultPath()
        {
            // The plan name is passed through SaveAs.EscapeFilename. For example, a name that the
            // method leaves unchanged, such as Plan, gives C:\Plan.abbackup.
            return string.Format(@"C:\{0}.abbackup", SaveAs.EscapeFilename(_model.Name));
        }


        void m_detectUSB_Ready(object sender, LogicalDisk disk)
        {
            // The volume serial goes into both fields, so the job is tied to the drive picked on
            // the DetectUSB page.
            Job.AutoDetectVolumeSerialNumber = disk.VolumeSerialNumber;
            Job.VolumeSerialNumber = disk.VolumeSerialNumber;
            // The sub path is built from the job name, escaped the same way GetDefaultPath
            // escapes it.
            Job.SubPath = string.Format(@"\{0}.abbackup", SaveAs.EscapeFilename(Job.Name));
            Job.Incremental = true;

            ready();
        }

        void m_saveAs_Ready(object sender, string serialNumber, string path)
        {
            // SaveAs reports the serial of the volume holding the chosen path, and the path itself
            // becomes SubPath.
            Job.VolumeSerialNumber = serialNumber;

            Job.SubPath = path;
            Job.Incremental = true;

            ready();
        }

        /// <summary>
        /// For new plans, any file already at the job's target path is deleted and any error from
        /// that is ignored. Edit mode skips the delete. The result stays true on every path here.
        /// </summary>
        private bool checkPath()
        {
            bool result = true;
            if (!EditMode)
                try
                {
                    IO.File.Delete(Job.GetPath());
                }
                catch (Exception)
                {
                }
            return result;
        }

        /// <summary>
        /// checkPath runs before Ready is raised, so a new plan's target is cleared before the
        /// caller gets the finished job.
        /// </summary>
        private void ready()
        {
            if (checkPath())
            {
                if (Ready != null) Ready(this, false);
            }
            else
            {
                if (Ready != null) Ready(this, true);
            }
        }
    }
}
