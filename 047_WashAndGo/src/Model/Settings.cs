/*
 * Holds the persisted WashAndGo settings on top of BaseSettings. Load builds them from a JSON
 * file, and property initializers supply defaults for anything the file lacks. Several members
 * marked IgnoreDataMember are computed. BackupFolder and IsGermanLanguage read the shared
 * App.Settings instance rather than this object. Setting AutoCleaning keeps Windows scheduled
 * tasks in step: the job for the old mode is removed, then a job for the new mode is created. The
 * class also re-raises language changes from the shared LanguageHelper as its own LanguageChanged
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Windows;
using AbCommons.Helper;
using AbCommons.Models;
using AbLanguage;
using AbLanguage.Model;
using AbLauncher;
using ScheduleTasks;
using Shredder;
using TaskScheduler;

namespace WashAndGo.Model
{
    public class Settings : BaseSettings
    {
        public List<Dialog.SearchException> SearchExceptions { get; set; } = Dialog.SearchException.FromStd();

        public bool ScanRegistry { get; set; } = true;

        public bool StartCleaningOnStartUp { get; set; } = true;

        public Shredder.Shredder.DeleteMethods DeleteMethod { get; set; } = (Shredder.Shredder.DeleteMethods)8;

        public bool DoInitQuestions { get; set; } = true;

        public bool IsFirstStart { get; set; } = true;

        public string Password { get; set; } = string.Empty;

        public string BackupPassword { get; set; } = string.Empty;

        public bool PasswordOwnerNeedPassword { get; set; } = true;

        public string PasswordOwner { get; set; } = string.Empty;

        public bool UseBackups { get; set; } = true;

        public int SaveBackups { get; set; } = 2;

        public int MaxFileSizeInGB { get; set; } = 1;

        public DateTime LastClean { get; set; } = new DateTime(2000, 1, 1);

        public DateTime IdleCleanDate { get; set; } = new DateTime(2000, 1, 1);

        public bool ShowBalloonTips { get; set; } = true;

        public bool ShowBrowserActionDialog { get; set; } = true;

        /// <summary>
        /// Built once when the object is created and not serialized. It is the installation path
        /// found under the id from GenerateIdFromAppId, with "AbLauncher.exe" appended directly and
        /// no separator added.
        /// </summary>
        [IgnoreDataMember]
        public string WashAndGoStartingPath { get; set; } =
            AbLauncher.Api.GetInstallationPath(GenerateIdFromAppId(AbDefault.AbstractApplication.AppInformation.AppId.ToString())) + "AbLauncher.exe";

        public bool AutoCleaningForce { get; set; } = true;

        /// <summary>
        /// The default daily timing is 12:00 with an Interval of 1. ConfigureAutoCleaningTask turns
        /// this into a DailyTrigger unless EveryWorkday is set.
        /// </summary>
        public Dialog.Schedule.DailyContainer AutoCleaningDailyTiming { get; set; } =
            new Dialog.Schedule.DailyContainer { Hour = 12, Minute = 0, Interval = 1 };

        /// <summary>
        /// The default weekly timing is Mondays at 12:00 with an Interval of 1.
        /// </summary>
        public Dialog.Schedule.WeeklyContainer AutoCleaningWeeklyTiming { get; set; } =
            new Dialog.Schedule.WeeklyContainer { Hour = 12, Minute = 0, Interval = 1, Days = new List<DayOfWeek> { DayOfWeek.Monday } };

        public bool ShowEmailClientActionDialog { get; set; } = true;

        public Api.Settings WAndGoApiSettings { get; set; } = new Api.Settings();

        public Settings()
        {
            // Every constructed instance subscribes to the singleton helper, which from then on
            // holds a reference to that instance.
            LanguageHelper.Instance.LanguageChanged += LanguageChangedTest;
        }

        private void LanguageChangedTest(LanguageMeta newLanguage)
        {
            // Re-raises the change with empty EventArgs. The new language value is not passed on.
            if (LanguageChanged != null)
            {
                LanguageChanged(this, new EventArgs());
            }
        }

        public static Settings Load(string filePath)
        {
            // A missing file gives null rather than a default object, so callers must handle null
            // themselves.
            if (File.Exists(filePath))
            {
                return SerializationHelper.JsonDeserializeFromFile<Settings>(filePath);

            }

            return null;
        }

        public string ApplicationName
        {
            get { return "WashAndGo"; }
        }

        static string getStdBackupFolder()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrWhiteSpace(path))
                path = @"C:\";
            if (!path.EndsWith("/"))
                path = path.Insert(path.Length, @"\");
            path = path.Insert(path.Length, @"Obrotia\WashAndGo\Backups\");
            return path;
        }

        public enum AutoClean
        {
            None = 0,
            OnStartup = 2,
            InBackground = 3,
            OnIdle = 4,
            DailySchedule = 5,
            WeeklySchedule = 6
        }     

       
        public event EventHandler LanguageChanged;

       
        public string FolderBackup { get; set; }

        public bool InitDialogShowed { get; set; }
        [IgnoreDataMember]
        public string BackupFolder
        {
            get
            {
                // Reads the shared App.Settings, not this instance. An unset value falls back to
                // the standard folder under the Personal folder.
                string stdPath = App.Settings.FolderBackup;
                if (string.IsNullOrEmpty(stdPath))
                {
                    stdPath = getStdBackupFolder();
                }
                if (!Directory.Exists(stdPath))
                {
                    try
                    {
                        // Only DirectoryNotFoundException is swallowed, and the path is returned
                        // even then. Other errors, such as access denied, propagate to the caller.
                        Directory.CreateDirectory(stdPath);
                    }
                    catch (DirectoryNotFoundException)
                    { }
                }

                return stdPath;
            }
            set
            {
                // A trailing backslash is enforced, so "D:\Bak" is stored as "D:\Bak\". A null
                // value throws here.
                if (!value.EndsWith("\\"))
                    value = value.Insert(value.Length, @"\");

                App.Settings.FolderBackup = value;
                // The backup API's default folder is updated together with the stored setting.
                Api.Backup.DefaultBackupFolder = value;
            }
        }

        public string GetTranslatedString(string resource)
        {
            // Returns null when the resource key is missing or its value is not a string.
            return Application.Current.TryFindResource(resource) as string;
        }

        public bool HasBackupPassword
        {
            get
            {
                return !string.IsNullOrWhiteSpace(BackupPassword);
            }
        }

        public bool HasPassword
        {
            get {
                // True only for a non-blank Password. When PasswordOwnerNeedPassword is false, it
                // is also true only if the current Windows account name differs from
                // PasswordOwner. So the owner is not asked, and every other account is.
                return
                        !string.IsNullOrWhiteSpace(Password) &&
                        (PasswordOwnerNeedPassword || PasswordOwner != WindowsIdentity.GetCurrent().Name);
                        
            }
        }                

        private Dialog.Schedule.ETypeOfContainer autoCleaningOwnTimingType { get; set; } = Dialog.Schedule.ETypeOfContainer.Weekly;

        public Dialog.CloseBrowser.Actions BrowserAction { get; set; }

        public Dialog.CloseEmailClient.Actions EmailClientAction { get; set; }

        public static string GenerateIdFromAppId(string appId)
        {
            // For example, appId "42" gives "AbAppId-42_is1".
            string id = "AbAppId-" + appId + "_is1";

            return id;
        }

        /// <summary>
        /// This is the stored mode, since AutoCleaning is ignored for serialization. Assigning this
        /// property directly, for example while deserializing, does not touch the scheduler.
        /// </summary>
        public Settings.AutoClean _autoCleaning { get; set; }

        [IgnoreDataMember]
        public AutoClean AutoCleaning {
            get { return _autoCleaning; }
            // The value is stored after configuring. The removal chain therefore sees the old
            // mode and clears that mode's existing job before the new one is created.
            set
            {
                ConfigureAutoCleaningTask(value);
                _autoCleaning = value;
            }
        }

        private void ConfigureAutoCleaningTask(AutoClean value)
        {
            try {
                // AutoCleaning still returns the previous mode here, so only that mode's job is
                // removed.
                if (AutoCleaning == AutoClean.OnStartup)
                {
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGStart");
                }
                else if (AutoCleaning == AutoClean.OnIdle)
                {
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGIdle");
                }
                else if (AutoCleaning == AutoClean.InBackground)
                {
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGBackground");
                    // Leaving background mode also stops the in-process cleaner and hides the tray
                    // icon, undoing the setup done for InBackground below.
                    App.BackgroundCleaner.Stop();
                    App.TrayIcon.Visible = false;
                }
                else if (AutoCleaning == AutoClean.DailySchedule)
                {
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGOwnSchedule");
                }
                else if (AutoCleaning == AutoClean.WeeklySchedule)
                {
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGOwnSchedule");
                }

                // The new mode is stored before its job is created. If creation throws a
                // NullReferenceException that is caught below, the setting still holds the new
                // mode.
                _autoCleaning = value;
                if (value == AutoClean.None)
                {
                    // None removes all four job names whatever the previous mode was.
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGStart");
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGIdle");
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGBackground");
                    ScheduleTask.RemoveJobFromScheduler("WashAndGoNGOwnSchedule");
                }
                else if (value == AutoClean.OnStartup)
                {
                    // OnStartup and OnIdle both start the launcher with "-force". Only their
                    // triggers differ: at logon or when the machine is idle.
                    var task = new ScheduleTask(WashAndGoStartingPath, "WashAndGoNGStart", "-force");
                    task.CreateLogonTask();
                }
                else if (value == AutoClean.OnIdle)
                {
                    ScheduleTask task = new ScheduleTask(WashAndGoStartingPath, "WashAndGoNGIdle", "-force");
                    task.CreateTask(new OnIdleTrigger());
                }
                else if (value == AutoClean.InBackground)
                {
                    // Background mode starts with "-background" at logon and also starts the
                    // cleaner and shows the tray icon in the running process.
                    ScheduleTask task = new ScheduleTask(WashAndGoStartingPath, "WashAndGoNGBackground", "-background");
                    task.CreateLogonTask();
                    App.BackgroundCleaner.Start();
                    App.TrayIcon.Visible = true;
                }
                else if (value == AutoClean.DailySchedule)
                {
                    var container = AutoCleaningDailyTiming;

                    // Daily and weekly schedules share the job name "WashAndGoNGOwnSchedule", so
                    // one replaces the other.
                    ScheduleTask task = new ScheduleTask(WashAndGoStartingPath, "WashAndGoNGOwnSchedule", "-force");

                    // With EveryWorkday set, Interval is ignored and a weekly Monday to Friday
                    // trigger is used. Otherwise the default container gives 12:00 with an
                    // Interval of 1.
                    if (container.EveryWorkday)
                    {
                        var trigger = new WeeklyTrigger((short)container.Hour,
                                                          (short)container.Minute,
                                                          DaysOfTheWeek.Monday | DaysOfTheWeek.Tuesday | DaysOfTheWeek.Wednesday | DaysOfTheWeek.Thursday | DaysOfTheWeek.Friday);

                        task.CreateTask(trigger);
                    }
                    else
                    {
                        var trigger = new DailyTrigger((short)container.Hour,
                                                         (short)container.Minute,
                                                         (short)container.Interval);

                        task.CreateTask(trigger);
                    }
                }
                else if (value == AutoClean.WeeklySchedule)
                {
                    var container = AutoCleaningWeeklyTiming;

                    // An empty Days list creates no task. Since the old job was already removed
                    // above, no own schedule remains.
                    if (container.Days.Count > 0)
                    {
                        // The first listed day sets the flag value and later days are OR-ed in.
                        // For example, {Monday, Thursday} gives Monday | Thursday, and a repeated
                        // day changes nothing.
                        DaysOfTheWeek day = DaysOfTheWeek.Monday;
                        if (container.Days[0] == DayOfWeek.Monday)
                        {
                            day = DaysOfTheWeek.Monday;
                        }
                        else if (container.Days[0] == DayOfWeek.Tuesday)
                        {
                            day = DaysOfTheWeek.Tuesday;
                        }
                        else if (container.Days[0] == DayOfWeek.Wednesday)
                        {
                            day = DaysOfTheWeek.Wednesday;
                        }
                        else if (container.Days[0] == DayOfWeek.Thursday)
                        {
                            day = DaysOfTheWeek.Thursday;
                        }
                        else if (container.Days[0] == DayOfWeek.Friday)
                        {
                            day = DaysOfTheWeek.Friday;
                        }
                        else if (container.Days[0] == DayOfWeek.Saturday)
                        {
                            day = DaysOfTheWeek.Saturday;
                        }
                        else if (container.Days[0] == DayOfWeek.Sunday)
                        {
                            day = DaysOfTheWeek.Sunday;
                        }

                        for (int i = 1; i < container.Days.Count; i++)
                        {
                            if (container.Days[i] == DayOfWeek.Monday)
                            {
                                day = day | DaysOfTheWeek.Monday;
                            }
                            else if (container.Days[i] == DayOfWeek.Tuesday)
                            {
                                day = day | DaysOfTheWeek.Tuesday;
                            }
                            else if (container.Days[i] == DayOfWeek.Wednesday)
                            {
                                day = day | DaysOfTheWeek.Wednesday;
                            }
                            else if (container.Days[i] == DayOfWeek.Thursday)
                            {
                                day = day | DaysOfTheWeek.Thursday;
                            }
                            else if (container.Days[i] == DayOfWeek.Friday)
                            {
                                day = day | DaysOfTheWeek.Friday;
                            }
                            else if (container.Days[i] == DayOfWeek.Saturday)
                            {
                                day = day | DaysOfTheWeek.Saturday;
                            }
                            else if (container.Days[i] == DayOfWeek.Sunday)
                            {
                                day = day | DaysOfTheWeek.Sunday;
                            }
                        }

                        ScheduleTask task = new ScheduleTask(WashAndGoStartingPath, "WashAndGoNGOwnSchedule", "-force");
                        // Hour, Minute and Interval are cast to short, and Interval is passed as
                        // the weekly repetition.
                        var trigger = new WeeklyTrigger((short)container.Hour,
                                                        (short)container.Minute,
                                                        day, (short)container.Interval);
                        task.CreateTask(trigger);
                    }

                }
            }
            catch (NullReferenceException) {

                // Only NullReferenceException is turned into a message, shown with the translated
                // text for that resource key. Other exceptions propagate.
                MessageBox.Show(App.Settings.GetTranslatedString("dlg.enable.task.scheduler"));
            }
        }

        public Dialog.Schedule.Container AutoCleaningOwnTiming {
            get; set;
        }

        public Api.ProtocolsType ProtocolsType {
            get; set;
        }

        [IgnoreDataMember]
        public bool IsGermanLanguage
        {
            get
            {
                var currentLanguage = App.Settings.Language;

                // A null language counts as German, and the comparison ignores case, so "DE" also
                // matches.
                return currentLanguage == null || currentLanguage.Equals("de", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public string SettingsVersion { get; set; }
    }

    /// <summary>
    /// Gives the tool value collection a named, non-generic type.
    /// </summary>
    public class ToolValueObservableCollection : ObservableCollection<NmGui.Model.ValueObject.ToolValueObject>
    {

    }
}
