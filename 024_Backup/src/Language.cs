/*
 * Holds every user-facing text of the backup program as a public string property on one object,
 * which data binding can observe through INotifyPropertyChanged. Construction fills the properties
 * in two passes. First StdLoad assigns built-in German defaults. Then Load uses reflection to set
 * each public string property from Settings.Language.GetEntry, using the property's own name as
 * the key, and raises PropertyChanged for every public property. The setters raise no event
 * themselves, so a bound view only sees new texts once Load has run. The list of names used for
 * those notifications is built by reflection once per instance, in a field initializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Backup
{
    /// <summary>
    /// Each property name doubles as its lookup key in Load and as its binding path. Renaming a
    /// property therefore changes which settings entry it reads, and the matching translation entry
    /// has to be renamed with it.
    /// </summary>
    public class Language : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a subscriber attaches; NotifyPropertyChanged checks for that before
        /// invoking it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name as its argument, and does nothing when no
        /// handler is attached. The name is passed on unchecked, so it has to match a property name
        /// exactly for a listener to react to it.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // A fresh PropertyChangedEventArgs is built for each call. Handlers run
                // synchronously on the calling thread, in the order they were subscribed.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Announces a change for each name in _mProperties, one event per property, so that
        /// listeners re-read every text after a bulk reload. It relies on _mProperties already
        /// being filled. That holds because field initializers run before the constructor body
        /// reaches Load.
        /// </summary>
        private void allPropertyChanged()
        {
            foreach (var property in _mProperties)
                NotifyPropertyChanged(property);
        }

        /// <summary>
        /// StdLoad sets no default for this property or for MainWindow_Shutdown. Both stay null
        /// after StdLoad and hold only what Settings.Language.GetEntry returns in Load.
        /// </summary>
        public string MainWindow_Manual { get; set; }

        public string MainWindow_Shutdown { get; set; }

        public string MainWindow_Settings { get; set; }

        public string MainWindow_Close { get; set; }

        /// <summary>
        /// CheckDisk_Title and CheckDisk_Text also get no built-in default in StdLoad; their text
        /// comes from Load alone.
        /// </summary>
        public string CheckDisk_Title { get; set; }

        public string CheckDisk_Text { get; set; }

        /// <summary>
        /// The default for BackupView_TitleLast begins with " - ". Placing it directly after
        /// BackupView_TitleFirst therefore reads "Sicherungsname - Details".
        /// </summary>
        public string BackupView_TitleFirst { get; set; }

        public string BackupView_TitleLast { get; set; }

        public string BackupView_Path { get; set; }
        public string BackupView_Size { get; set; }

        public string BackupView_Interval { get; set; }

        public string BackupView_Password { get; set; }

        public string BackupView_LastBackup { get; set; }

        public string BackupView_Browse { get; set; }

        public string BackupView_Restore { get; set; }

        public string BackupView_RestoreUnder { get; set; }

        public string BackupView_Config { get; set; }

        public string BackupView_Delete { get; set; }

        public string BackupView_Unknown { get; set; }

        public string BackupView_Yes { get; set; }

        public string BackupView_No { get; set; }

        public string BackupView_DeleteJob { get; set; }

        public string BackupView_DeleteJobTitle { get; set; }

        public string BackupView_DeleteBackup { get; set; }

        public string BackupView_DeleteBackupTitle { get; set; }

        /// <summary>
        /// BackupView_Comment has no default in StdLoad.
        /// </summary>
        public string BackupView_Comment { get; set; }

        /// <summary>
        /// Next carries no view prefix and serves as a shared label. StdLoad sets its default next
        /// to the MainWindow texts.
        /// </summary>
        public string Next { get; set; }

        /// <summary>
        /// StdLoad assigns CreateBackup_Title1 twice. The later value, "Neue Sicherung", is the one
        /// in place when Load starts.
        /// </summary>
        public string CreateBackup_Title1 { get; set; }

        public string CreateBackup_Title2 { get; set; }

        public string CreateBackup_BackupName { get; set; }

        public string CreateBackup_Dirs { get; set; }

        public string CreateBackup_Add { get; set; }

        public string CreateBackup_Types { get; set; }

        public string CreateBackup_OnPatitions { get; set; }

        /// <summary>
        /// The default "Sicherung{0}" contains one composite-format slot. String.Format with the
        /// number 3 would produce "Sicherung3".
        /// </summary>
        public string CreateBackup_StandardBackupName { get; set; }

        /// <summary>
        /// CreateBackup_AddDir has no default in StdLoad.
        /// </summary>
        public string CreateBackup_AddDir { get; set; }

        public string BackupJob_ErrorTitle { get; set; }

        /// <summary>
        /// The default has two slots, {0} and {1}, separated by blank lines. String.Format with
        /// fewer than two arguments throws FormatException.
        /// </summary>
        public string BackupJob_ErrorText { get; set; }

        public string BackupJob_TipMsg { get; set; }

        /// <summary>
        /// The default has one {0} slot.
        /// </summary>
        public string BackupJob_WongDevice { get; set; }

        public string BackupJob_BackupIsBroken { get; set; }

        public string DeviceDetection_Header { get; set; }

        public string DeviceDetection_Text { get; set; }

        /// <summary>
        /// IntervalSelection_Title1 and IntervalSelection_Title2 get no default in StdLoad.
        /// </summary>
        public string IntervalSelection_Title1 { get; set; }

        public string IntervalSelection_Title2 { get; set; }

        public string IntervalSelection_Disk { get; set; }

        public string IntervalSelection_Hourly { get; set; }

        public string IntervalSelection_Daily { get; set; }

        public string IntervalSelection_Weekly { get; set; }

        /// <summary>
        /// StdLoad fills the hourly, daily and weekly texts but not IntervalSelection_Monthly or
        /// IntervalSelection_TypeMonthly. Both monthly properties come only from Load.
        /// </summary>
        public string IntervalSelection_Monthly { get; set; }

        public string IntervalSelection_NoInterval { get; set; }

        public string IntervalSelection_TypeNone { get; set; }

        public string IntervalSelection_TypeHourly { get; set; }

        public string IntervalSelection_TypeDaily { get; set; }

        public string IntervalSelection_TypeWeekly { get; set; }

        public string IntervalSelection_TypeMonthly { get; set; }
        public string IntervalSelection_OnDetection { get; set; }



        public string DiskView_Error1 { get; set; }

        public string Overview_Backups { get; set; }

        public string Overview_NewBackupTitle { get; set; }

        public string Overview_NewBackupInfo { get; set; }

        public string Overview_OpenBackupTitle { get; set; }

        public string Overview_OpenBackupInfo { get; set; }


        /// <summary>
        /// The defaults "Neue Sicherung" and " - Optionen" join into "Neue Sicherung - Optionen"
        /// when the second follows the first.
        /// </summary>
        public string PasswordSetter_Title1 { get; set; }

        public string PasswordSetter_Title2 { get; set; }

        public string PasswordSetter_CheckBox { get; set; }

        public string PasswordSetter_Password { get; set; }

        public string PasswordSetter_Password2 { get; set; }

        /// <summary>
        /// The defaults join the same way: "Neue Sicherung" followed by " - Speichern unter..."
        /// gives "Neue Sicherung - Speichern unter...".
        /// </summary>
        public string SaveAs_Title1 { get; set; }

        public string SaveAs_Title2 { get; set; }

        public string SaveAs_Path { get; set; }

        public string SaveAs_Change { get; set; }

        public string SaveAs_Ready { get; set; }

        public string SaveAs_Expert { get; set; }

        /// <summary>
        /// The defaults of SaveAs_NoSerial and SaveAs_NoDevice each carry one {0} slot.
        /// </summary>
        public string SaveAs_NoSerial { get; set; }

        public string SaveAs_ErrorTitle { get; set; }

        public string SaveAs_NoDevice { get; set; }

        /// <summary>
        /// SaveAs_Incremental, SaveAs_Max4GB, SaveAs_More and SaveAs_MoreInfo receive no default in
        /// StdLoad.
        /// </summary>
        public string SaveAs_Incremental { get; set; }

        public string SaveAs_Max4GB { get; set; }

        public string SaveAs_More { get; set; }

        public string SaveAs_MoreInfo { get; set; }



        public string BackupViewer_LastAccess { get; set; }

        public string BackupWizard_PathChanged { get; set; }

        public string BackupWizard_PathChangedTitle { get; set; }

        public string BackupWizard_CantCopy { get; set; }



        /// <summary>
        /// FileTypes_Word and FileTypes_AllFiles are the only FileTypes properties that StdLoad
        /// fills.
        /// </summary>
        public string FileTypes_Word { get; set; }


        public string MsgBox_Yes { get; set; }

        public string MsgBox_No { get; set; }

        public string MsgBox_OK { get; set; }

        public string MsgBox_Cancel { get; set; }

        /// <summary>
        /// MsgBox_Renew is the one MsgBox text without a default in StdLoad.
        /// </summary>
        public string MsgBox_Renew { get; set; }

        

        public string PasswordRequest_Title { get; set; }

        public string PasswordRequest_Text { get; set; }

        /// <summary>
        /// The default has one {0} slot; PasswordRequest_Text carries the same message without a
        /// slot.
        /// </summary>
        public string PasswordRequest_Text2 { get; set; }

        public string PasswordRequest_Password { get; set; }

        public string PasswordRequest_Remember { get; set; }

        public string PasswordRequest_Ready { get; set; }

        public string PasswordRequest_Cancel { get; set; }

        public string PasswordRequest_DifferentPasswords { get; set; }

        public string PasswordRequest_Ok { get; set; }

        public string RepairViewer_Title { get; set; }

        /// <summary>
        /// The default has one {0} slot, at the start of the sentence.
        /// </summary>
        public string RepairViewer_Text { get; set; }

        public string RestoreViewer_Title { get; set; }

        public string RestoreViewer_Info { get; set; }

        public string RestoreViewer_Info2 { get; set; }

        public string RestoreViewer_Show { get; set; }

        public string RestoreViewer_Cancel { get; set; }

        public string RestoreViewer_Close { get; set; }

        public string RestoreViewer_Ready { get; set; }



        public string SelectBackupPart_Title { get; set; }

        public string SelectBackupPart_Text { get; set; }

        public string SelectBackupPart_Back { get; set; }

        public string SelectBackupPart_Go { get; set; }



        public string JobView_Start { get; set; }

        public string JobView_Details { get; set; }

        public string JobView_LastBackup { get; set; }

        /// <summary>
        /// From here through JobView_AJobIsRunning, none of these JobView properties gets a default
        /// in StdLoad. Only JobView_Start, JobView_Details, JobView_LastBackup and
        /// JobView_ScanDevice have one.
        /// </summary>
        public string JobView_ErrorLink { get; set; }

        public string JobView_Report { get; set; }

        public string JobView_Open { get; set; }

        public string JobView_Starting { get; set; }

        public string JobView_Loading { get; set; }

        public string JobView_FilesRemaining { get; set; }

        public string JobView_OpenShadowCopy { get; set; }

        public string JobView_BackupShadowCopy { get; set; }

        public string JobView_Closing { get; set; }

        public string JobView_OpenRestore { get; set; }

        public string JobView_AJobIsRunning { get; set; }



        public string RestoreWarning { get; set; }



        public string Viewer_Search { get; set; }

        public string Viewer_RestoreAll { get; set; }

        public string Viewer_SaveAsAll { get; set; }

        public string Viewer_Versions { get; set; }

        public string Viewer_SaveAs { get; set; }

        public string Viewer_InitiText { get; set; }

        /// <summary>
        /// Viewer_Tip is the one Viewer text without a default in StdLoad.
        /// </summary>
        public string Viewer_Tip { get; set; }



        public string SettingsView_Title { get; set; }

        public string SettingsView_Language { get; set; }

        public string SettingsView_CheckForUpdates { get; set; }

        /// <summary>
        /// SettingsView_DisplayBackupFails and SettingsView_Compression get no default in StdLoad.
        /// </summary>
        public string SettingsView_DisplayBackupFails { get; set; }

        public string SettingsView_Compression { get; set; }



        /// <summary>
        /// These FileTypes properties, and the ones after Music, have no default in StdLoad and
        /// come only from Load.
        /// </summary>
        public string FileTypes_Excel { get; set; }

        public string FileTypes_Powerpoint { get; set; }

        public string FileTypes_Graphics { get; set; }

        public string FileTypes_Videos { get; set; }

        public string FileTypes_Music { get; set; }



        public string FileTypes_Mail { get; set; }

        public string FileTypes_AddFolder { get; set; }

        public string FileTypes_AllFiles { get; set; }

        public string FileTypes_AddFile { get; set; }

        public string FileTypes_AddFileType { get; set; }



        public string BootDisc_Title { get; set; }

        public string BootDisc_Text { get; set; }

        public string BootDisc_Note { get; set; }

        public string BootDisc_NoteText { get; set; }

        public string BootDisc_DownloadButton { get; set; }

        public string BootDisc_BurnButton { get; set; }

        public string BootDisc_Cancel { get; set; }

        public string BootDisc_NoISOTool { get; set; }



        public string SVA_Title { get; set; }

        public string SVA_Text { get; set; }

        public string SVA_Info { get; set; }

        public string SVA_Info2 { get; set; }

        public string SVA_Buy { get; set; }

        /// <summary>
        /// The default here is a web address rather than display text. Load treats it like every
        /// other string property, so a language entry can replace the address as well.
        /// </summary>
        public string SVA_Link { get; set; }



        public string Buy_Title { get; set; }

        public string Buy_InfoText { get; set; }

        public string Buy_InfoText2 { get; set; }

        public string Buy_YesTitle { get; set; }

        public string Buy_YesText { get; set; }

        public string Buy_NoTitle { get; set; }

        public string Buy_Link { get; set; }

        public string Fails_Title { get; set; }


        public string New_Backup { get; set; }

        /// <summary>
        /// The default uses \r\n to split the message into two lines.
        /// </summary>
        public string IsRunning { get; set; }

        public string New_Backup_Automation { get; set; }

        #region webHelp
        /// <summary>
        /// None of the four HelpW Title/Text pairs gets a default in StdLoad.
        /// </summary>
        public string HelpW1Title { get; set; }

        public string HelpW1Text { get; set; }


        public string HelpW2Title { get; set; }

        public string HelpW2Text { get; set; }


        public string HelpW3Title { get; set; }

        public string HelpW3Text { get; set; }


        public string HelpW4Title { get; set; }

        public string HelpW4Text { get; set; }
        #endregion

        //Custom file types view
        public string CFTV_Title { get; set; }
        /// <summary>
        /// CFTV_Title, declared just above, and the five CFTV properties here get no default in
        /// StdLoad. Only the CustomFileType trio below is filled.
        /// </summary>
        public string CFTV_FileTypes { get; set; }
        public string CFTV_FileType { get; set; }
        public string CFTV_Add { get; set; }
        public string CFTV_Done { get; set; }
        public string CFTV_Cancel { get; set; }

        public string CustomFileTypeTitle { get; set; }
        public string CustomFileTypeHeader { get; set; }
        public string CustomFileTypeHelp { get; set; }

        /// <summary>
        /// Each tooltip is a pair with a shared stem: a ...Title property and a body property.
        /// StdLoad fills all ten pairs, from Start through SaveAsChangePath.
        /// </summary>
        public string TooltipBackupPlanStartTitle { get; set; }
        public string TooltipBackupPlanStart { get; set; }

        public string TooltipBackupPlanStopTitle { get; set; }
        public string TooltipBackupPlanStop { get; set; }

        public string TooltipBackupPlanEditTitle { get; set; }
        public string TooltipBackupPlanEdit { get; set; }

        public string TooltipBackupPlanRestoreTitle { get; set; }
        public string TooltipBackupPlanRestore { get; set; }

        public string TooltipBackupPlanDeleteTitle { get; set; }
        public string TooltipBackupPlanDelete { get; set; }

        public string TooltipBackupPlanWhatAddFolderTitle { get; set; }
        public string TooltipBackupPlanWhatAddFolder { get; set; }

        public string TooltipBackupPlanWhatAddFilesTitle { get; set; }
        public string TooltipBackupPlanWhatAddFiles { get; set; }

        public string TooltipBackupPlanWhatAddTypesTitle { get; set; }
        public string TooltipBackupPlanWhatAddTypes { get; set; }

        public string TooltipBackupPlanWhatDeleteTitle { get; set; }
        public string TooltipBackupPlanWhatDelete { get; set; }

        public string TooltipBackupPlanSaveAsChangePathTitle { get; set; }
        public string TooltipBackupPlanSaveAsChangePath { get; set; }

        /// <summary>
        /// HelpOverview holds a long multi-paragraph default that StdLoad builds from concatenated
        /// literals.
        /// </summary>
        public string HelpOverviewTitle { get; set; }
        public string HelpOverview { get; set; }

        public string BackupPlanWhatPartitions { get; set; }
        public string BackupPlanWhatMultimedia { get; set; }
        public string BackupPlanWhatOffice { get; set; }
        public string BackupPlanWhatIndividual { get; set; }

        /// <summary>
        /// The default ends with ": ", so any text appended directly after it reads as a list after
        /// the colon.
        /// </summary>
        public string JobView_ScanDevice { get; set; }

        /// <summary>
        /// Info_Help, FolderItem_SaveAs and Manual get no default in StdLoad.
        /// </summary>
        public string Info_Help { get; set; }

        public string FolderItem_SaveAs { get; set; }

        public string Manual { get; set; }

        public string BackupDetailFileProperties { get; set; }
        #region Interval
        //Interval
        public string IntervalSelection_Topic { get; set; }
        #endregion
        #region PasswordSetter

        public string PasswordSetterTopic { get; set; }
        #endregion

        #region [RestorePages
        public string RestoreMainVersions { get; set; }
        public string HelpRestoreTitle { get; set; }
        public string HelpRestoreText { get; set; }
        public string RestoreRestoreTopic { get; set; }
        public string RestoreBrowserTopic { get; set; }
        public string HelpRestoreBrowserTitle { get; set; }
        public string HelpRestoreBrowserText { get; set; }
        public string RestoreInfoTopic { get; set; }
        /// <summary>
        /// Load looks this property up under exactly the name as written, so the settings entry
        /// must use that same spelling. RestoreUnkownJobName below follows the same rule.
        /// </summary>
        public string RestoreInforFileCount { get; set; }
        public string RestoreInfoSize { get; set; }
        public string RestoreInfoSaveTopic { get; set; }
        public string RestoreInfoSaveOverride { get; set; }
        public string RestoreInfoSaveAs { get; set; }
        #endregion

        public string RestoreProgressRemaining { get; set; }

        #region [MainWindow]UpdateSystem

        public string SettingsTooltipUpdateTitle { get; set; }

        public string SettingsTooltipUpdate { get; set; }
        #endregion
        #region Buy
        public string BuyFormTitle { get; set; }
        #endregion


        public string RestoreUnkownJobName { get; set; }
        public string GeneralAttention { get; set; }
        public string OptionalAttentionText { get; set; }
        public string RestoreHeader { get; set; }
       
        public string RestoreInfoHeader { get; set; }
        #region dropdownOptions
        public string RestoreAll { get; set; }
        public string RestoreSelected { get; set; }
        #endregion

        #region error pages
        public string SaveAsAttentionText { get; set; }
        public string WhatAttentionText { get; set; }
        #endregion

        public string OverviewBackupInProgress { get; set; }

        public string SettingsView_Miscellaneous { get; set; }

       
        public string SettingsView_Graphic { get; set; }

        public string SettingsView_Graphic_Tooltip { get; set; }


        #region wizard finish
        /// <summary>
        /// HelpRestorFinalTitle and HelpRestorFinal have no default in StdLoad.
        /// </summary>
        public string HelpRestorFinalTitle { get; set; }

        public string HelpRestorFinal { get; set; }
        #endregion

        /// <summary>
        /// Restore_Filesystem has no default in StdLoad.
        /// </summary>
        public string Restore_Filesystem { get; set; }

        #region Lokalisierung

        /// <summary>
        /// SettingsTranslate has no default in StdLoad.
        /// </summary>
        public string SettingsTranslate { get; set; }
        #endregion
        #region Io

        /// <summary>
        /// Holds the names of all public instance properties of Language, collected when each
        /// instance is created. Field initializers run before the constructor body, so the array is
        /// ready when Load reaches allPropertyChanged. Unlike Load, this lookup neither limits
        /// itself with DeclaredOnly nor filters by type. A public non-string property declared on
        /// Language would therefore get change events here but would not be set by Load.
        /// </summary>
        private readonly String[] _mProperties = typeof(Language)
            .GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
            .Select(item => item.Name)
            .ToArray();
        #endregion
        /// <summary>
        /// The order matters. StdLoad writes the defaults first and Load then overwrites each
        /// string property from the settings store. Swapped, the defaults would replace the loaded
        /// texts, and no change event would follow StdLoad.
        /// </summary>
        public Language()
        {
            StdLoad();
            Load();
        }

        /// <summary>
        /// Assigns built-in German texts to most properties through their plain setters, so it
        /// raises no PropertyChanged. Called on its own after construction, it leaves bound views
        /// showing the old texts until Load runs. Properties it does not mention keep their current
        /// value, which is null on a new instance.
        /// </summary>
        public void StdLoad()
        {
            
            BackupJob_BackupIsBroken = "Die Sicherungsdatei ist irreparabel beschädigt. Möchten Sie die Sicherungsdatei neu anlegen?";
            SettingsView_CheckForUpdates = "Auf Updates prüfen?";
            DiskView_Error1 = "Verzeichnis befindet sich nicht auf dem Laufwerk.";
            JobView_LastBackup = "Letzte Sicherung:";

            // The two device messages each take one {0} argument; the error title has none.
            SaveAs_NoDevice = "Gerät {0} nicht gefunden.";
            SaveAs_NoSerial = "{0} hat keine Seriennummer.";
            SaveAs_ErrorTitle = "Fehler";

            // The default is shown on two lines, split by \r\n.
            IsRunning = "Obrotia Backup läuft bereits.\r\nSie finden es unten rechts neben der Uhr.";
            New_Backup = "Neue Sicherung";
            New_Backup_Automation = " - Automatisierung";


            Fails_Title = "Fehler";
            SettingsView_Language = "Sprache:";
            SettingsView_Title = "Einstellungen";


            //Viever
            Viewer_Search = "Suche:";
            Viewer_RestoreAll = "Wiederherstellen";
            Viewer_SaveAsAll = "Wiederherstellen unter...";
            Viewer_Versions = "Versionen:";
            Viewer_SaveAs = "Speichern unter...";
            Viewer_InitiText = "Verzeichnisstruktur wird erstellt.";

            //JobView
            JobView_Start = "Jetzt starten";
            JobView_Details = "Details";

            //SelectBackupPart
            SelectBackupPart_Title = "Sicherungszeitpunkt";
            SelectBackupPart_Text = "Bitte wählen Sie den Sicherungszeitpunkt aus, der wiederhergestellt werden soll:";
            SelectBackupPart_Back = "Zurück";
            SelectBackupPart_Go = "Los!";

            //Restore
            RestoreViewer_Title = "Wiederherstellungsstatus";
            RestoreViewer_Info = "Dateien werden wiederhergestellt.";
            RestoreViewer_Info2 = "Hinweis: Es konnten nicht alle Dateien wiederhergestellt werden:";
            RestoreViewer_Show = "Anzeigen.";
            RestoreViewer_Cancel = "Abbrechen";
            RestoreViewer_Close = "Schließen";
            RestoreViewer_Ready = "Wiederherstellung abgeschlossen.";

            //Repair
            RepairViewer_Title = "Sicherungsreparatur";
            // The default has one {0} slot, at the start of the sentence.
            RepairViewer_Text = "{0} wurde ungeschlossen vorgefunden. Sie wird nun repariert.";

            //PasswordRequest
            PasswordRequest_Text = "Die gewünschte Sicherung benötigt ein Passwort.";
            PasswordRequest_Title = "Passwordabfrage";
            PasswordRequest_Text2 = "{0} benötigt ein Passwort.";
            PasswordRequest_Password = "Passwort:";
            PasswordRequest_Remember = "Passwort merken?";
            PasswordRequest_Ready = "Fertig";
            PasswordRequest_Cancel = "Abbrechen";
            PasswordRequest_DifferentPasswords = "Passwörter unterscheiden sich.";
            PasswordRequest_Ok = "OK.";

            //MsgBox
            MsgBox_Yes = "Ja";
            MsgBox_No = "Nein";
            MsgBox_OK = "OK";
            MsgBox_Cancel = "Abbrechen";


            FileTypes_Word = "Word Dokumente";



            FileTypes_AllFiles = "Alle Dateien";

            // \r\n splits the default into two lines.
            BackupWizard_PathChanged = "Der Speicherort würde verändert.\r\nDie Sicherung wird nun verschoben.";
            BackupWizard_PathChangedTitle = "Speicherort verändert";
            BackupWizard_CantCopy = "Verschieben nicht möglich";
            BackupViewer_LastAccess = "Neuste Versionen der ausgewählten Dateien";

            SaveAs_Title1 = "Neue Sicherung";
            // This title part starts with " - " so it can follow SaveAs_Title1 directly.
            SaveAs_Title2 = " - Speichern unter...";
            SaveAs_Path = "Speicherort:";
            SaveAs_Change = "Wechseln";
            SaveAs_Ready = "Fertig";
            SaveAs_Expert = "Expertenmodus";

            PasswordSetter_Title1 = "Neue Sicherung";
            PasswordSetter_Title2 = " - Optionen";
            PasswordSetter_CheckBox = "Soll die Sicherung mit einem Password geschützt werden?";
            PasswordSetter_Password = "Passwort:";
            PasswordSetter_Password2 = "Passwort wiederholung:";

            Overview_Backups = "Sicherungsaufträge";
            Overview_NewBackupTitle = "Neuen Sicherungsauftrag erstellen...";
            Overview_NewBackupInfo = "Nutzen Sie diese Funktion, um jetzt ein Sicherung von Ihrem Computer zu erstellen.";
            Overview_OpenBackupTitle = "Sicherung öffnen...";
            Overview_OpenBackupInfo = "Eine existierende Sicherung öffnen... ";

            //IntervalSelectionView

            IntervalSelection_Disk = "Sicherung durchführen, wenn eine bestimmte Festplatte angeschlossen wird.";
            IntervalSelection_Hourly = "Sicherung jede Stunde durchführen.";
            IntervalSelection_Daily = "Sicherung jeden Tag durchführen.";
            IntervalSelection_Weekly = "Sicherung jede Woche durchführen.";
            IntervalSelection_NoInterval = "Sicherung nicht automatisch durchführen.";
            IntervalSelection_TypeNone = "Keinen";
            IntervalSelection_TypeHourly = "Stündlich";
            IntervalSelection_TypeDaily = "Täglich";
            IntervalSelection_TypeWeekly = "Wöchentlich";
            IntervalSelection_OnDetection = "Wenn die Festplatte angeschlossen wird.";

            DeviceDetection_Header = "USB Datenspeicher erkennen";
            DeviceDetection_Text = "Bitte schließen Sie jetzt den USB-Datenspeicher an, den Sie für Ihre automatische Sicherung nutzen möchten.";

            CreateBackup_Title1 = "Neuer Sicherungsauftrag";
            CreateBackup_Title2 = " - Umfang";
            CreateBackup_BackupName = "Sicherungsname:";
            CreateBackup_Dirs = "Verzeichnisse die vollständig gesichert werden:";
            CreateBackup_Add = "Hinzufügen";
            CreateBackup_Types = "Alle Dateien einiger Dateitypen die sich auf Ihren Festplatten befinden sichern:";
            CreateBackup_OnPatitions = "Auf den Patitionen:";
            CreateBackup_StandardBackupName = "Sicherung{0}";
            // This second assignment replaces the value "Neuer Sicherungsauftrag" set a few lines
            // above. The later text is the one kept.
            CreateBackup_Title1 = "Neue Sicherung";

            //MainWindow
            MainWindow_Settings = "Einstellungen";
            MainWindow_Close = "Schließen";

            Next = "Weiter";

            //BackupView
            BackupView_TitleFirst = "Sicherungsname";
            BackupView_TitleLast = " - Details";
            BackupView_Path = "Speicherort:";
            BackupView_Size = "Größe:";
            BackupView_Interval = "Sicherungsinterval:";
            BackupView_Password = "Passwort geschützt:";
            BackupView_LastBackup = "Letzte Sicherung:";
            BackupView_Browse = "Durchsuchen";
            BackupView_Restore = "Wiederherstellen";
            BackupView_RestoreUnder = "Wiederherstellen unter";
            BackupView_Config = "Konfigureren";
            BackupView_Delete = "TooltipBackupPlanStartTitlLöschen";
            BackupView_Unknown = "Unbekannt";
            BackupView_Yes = "Ja";
            BackupView_No = "Nein";
            BackupView_DeleteJob = "Diese Job wirklich löschen?";
            BackupView_DeleteJobTitle = "Wirklich löschen?";
            BackupView_DeleteBackup = "Soll die Sicherungsdatei bestehen bleiben?";
            BackupView_DeleteBackupTitle = "Sicherungsdatei behalten?";

            BootDisc_Title = "Notfall Backup";
            BootDisc_Text = "Obrotia Backup unterstützt die Erstellung von 1:1 Laufwerksabbildungen („Images“). Mit diesen Abbildungen können Sie Ihren kompletten PC auch dann wieder herstellen lassen, wenn sich Windows nicht mehr starten lässt.\r\n\r\nDazu erstellt Obrotia Backup eine Boot-CD, mit der Sie eine solche Laufwerksabbildung erstellen können. Die Abbildung enthält danach alle Dateien Ihrer Festplatte. Startet Ihr Rechner nicht mehr, dann können Sie Ihren PC mit der Boot-CD starten, um das erstellte 1:1-Abbild zurückspielen zu lassen.";
            BootDisc_Note = "Hinweis:";
            BootDisc_NoteText = "Erstellen Sie 1:1-Abbildungen nur für Notfälle. Für „normale“ Backups empfehlen wir immer die Sicherung der für Sie wichtigen Daten über das Hauptmenü von Obrotia Backup, da dies weitaus komfortabler und schneller ist.";
            BootDisc_DownloadButton = "Boot-CD herunterladen";
            BootDisc_BurnButton = "Boot-CD brennen";
            BootDisc_Cancel = "Abbrechen";
            BootDisc_NoISOTool = "Es wurde auf Ihrem PC kein Programm gefunden, dass ISO-Dateien auf eine CD brennen kann.";

            //BackupProcess
            BackupJob_ErrorTitle = "Fehler";
            // String.Format("...", "a.txt", "denied") would yield "Datei: a.txt", a blank line,
            // "Fehler:", then "denied", each on its own line through \r\n.
            BackupJob_ErrorText = "Datei: {0}\r\n\r\nFehler:\r\n{1}";
            BackupJob_TipMsg = "{0} abgeschlossen.";
            BackupJob_WongDevice = "Laufwerk {0} ist nicht das richtige Gerät.";


            SVA_Title = "Dateien in Benutzung";
            SVA_Text = "Achtung: Dateien die in Benutzung sind, wurden nicht gesichert.";
            SVA_Info = "Sie arbeiten derrzeit mit der normalen Vollversion von Obrotia Backup. Dateien, die gerade in Benutzung sind, können vom Programm nicht gelesen werden. Die Pro-Version von Obrotia Backup kann jedoch auch solche Dateien sichern.";
            SVA_Info2 = "Da Sie bereits die Vollversion besitzen, können Sie für nur 9.90 € auf die Pro-Version upgraden.";
            SVA_Buy = "Pro-Version kaufen";
            SVA_Link = "https://www.shop.example/b/go.php?t=70&coupon=backuppro";



            Buy_Title = "Testversion";
            // Buy_InfoText has one {0} slot. Buy_InfoText2 has none, so only the first needs a
            // format argument.
            Buy_InfoText = "Es verbleiben noch {0} Tage zum Testen.\r\nMöchten Sie eine Vollversion von Obrotia Backup für 19,90€ erwerben?";
            Buy_InfoText2 = "Ihre Testversion ist abgelaufen.\r\nMöchten Sie eine Vollversion von Obrotia Backup für 19,90€ erwerben?";
            Buy_YesTitle = "Ja, ich will!";
            Buy_YesText = "Sie werden zur kaufseite weitergeleitet, auf der Sie Obrotia Backup für 29,90€ kaufen können.";
            Buy_NoTitle = "Nein, danke.";
            Buy_Link = "https://www.shop.example/b/go.php?t=70";

            #region CustomFileTypePage

            CustomFileTypeHelp = "Legen Sie einen individuellen Dateitypen an indem Sie die entsprechende Endung angeben, z.B. 'jpg'.";
            CustomFileTypeHeader = "Individuelle Dateitypen";
            CustomFileTypeTitle = "Individuelle Dateitypen";
            #endregion

            #region Tooltips
            TooltipBackupPlanStartTitle = "Sicherungsauftrag starten";
            TooltipBackupPlanStart = "Führt eine inkrementelle Sicherung durch.";

            TooltipBackupPlanStopTitle = "Sicherung Abbrechen";
            TooltipBackupPlanStop = "Bricht den laufenden Sicherungsvorgang ab.";

            TooltipBackupPlanEditTitle = "Sicherungsauftrag ändern";
            TooltipBackupPlanEdit = "Ändern Sie den bestehenden Sicherungsuaftrag.";

            TooltipBackupPlanRestoreTitle = "Sicherung wiederherstellen";
            TooltipBackupPlanRestore = "Stellen Sie gesicherte Dateien ganz oder teilweise wieder her.";

            TooltipBackupPlanDeleteTitle = "Sicherungsauftrag löschen";
            TooltipBackupPlanDelete = "Löscht den Sicherungsauftrag, bestehende Sicherungen können optional gelöscht werden.";

            TooltipBackupPlanWhatAddFolderTitle = "Ordner hinzufügen";
            TooltipBackupPlanWhatAddFolder = "Fügt einen bestimmten Ordner zum Sicherungsauftrag hinzu";

            TooltipBackupPlanWhatAddFilesTitle = "Datei hinzufügen";
            TooltipBackupPlanWhatAddFiles = "Fügt eine bestimmte Datei zum Sicherungsauftrag hinzu";

            TooltipBackupPlanWhatAddTypesTitle = "Dateityp hinzufügen";
            TooltipBackupPlanWhatAddTypes = "Fügt einen bestimmten Datei-Typ zum Sicherungsauftrag hinzu";

            TooltipBackupPlanWhatDeleteTitle = "Entfernen";
            TooltipBackupPlanWhatDelete = "Löscht den Eintrag. Dieser Eintrag ist dann für kein Sicherungsauftrag mehr verfügbar!";

            TooltipBackupPlanSaveAsChangePathTitle = "Speicherort wechseln";
            TooltipBackupPlanSaveAsChangePath = "Legen Sie einen anderen Speicherort fest. Beachten Sie, dass die Sicherung auf 4GB begrenzt ist, wenn der Speicherort mit FAT formatiert ist.";

            #endregion

            #region webhelp - Übersicht
            HelpOverviewTitle = "Die Übersicht Ansicht";
            // The + operators join string literals only, so the compiler folds the whole text into
            // a single constant. Paragraphs here are separated by \n, while other defaults use
            // \r\n.
            HelpOverview = "In der Übersicht überblicken Sie mit einem Blick Ihre Sicherungsaufträge. \n\n" +
                           "Wenn Sie noch keinen Sicherungsauftrag erstellt haben können Sie einen neuen Sicherungsauftrag anlegen indem Sie unten rechts auf den Knopf \"Neuen Sicherungsauftrag erstellen\" klicken. " +
                           "Sie werden in wenigen Schritten durch den Prozess geführt. Anschließend startet direkt die erste Sicherung.\n\n" +
                           "Haben Sie bereits zu einem früheren Zeitpunkt eine Sicherung erstellt, die aber nicht mehr unter den Sicherungsaufträgen gelistet ist, können Sie mit dem Knopf \"Eine existierende Sicherung öffnen...\" " +
                           "Dateien aus dieser Sicherung direkt wieder herstellen. \n\nHaben Sie schon bereits Sicherungsaufträge erstellt haben können Sie durch die Knöpfe bei jeder Sicherung folgende Aktionen ausführen: \n\n" +
                           "Sicherungsauftrag Starten \n Führt eine inkrementelle Sicherung durch. \n\n" +
                           "Sicherung wiederherstellen \n Stellen Sie gesicherte Dateien ganz oder teilweise wieder her.\n\n" +
                           "Sicherungsauftrag Ändern \n Ändern Sie den bestehenden Sicherungsauftrag.\n\n" +
                           "Sicherungsauftrag Löschen \n Löscht den Sicherungsauftrag, bestehende Sicherungen können optional gelöscht werden.\n\n" +
                           "Sicherung Abbrechen \n Bricht den laufenden Sicherungsvorgang ab. (Diese Funktion steht Ihnen nur während eines laufenden Sicherungsvorgangs zur Verfügung)";


            #endregion
            BackupPlanWhatPartitions = "Partitionen";
            BackupPlanWhatMultimedia = "Multimedia";
            BackupPlanWhatOffice = "Office";
            BackupPlanWhatIndividual = "Individuell";

            JobView_ScanDevice = "Geräte werden gescannt: ";

            // Two literals are joined into one sentence. The first ends with a space, so the words
            // stay apart after joining.
            WhatAttentionText =
                "Sie haben für diesen Sicherungsauftrag Dateien auf Basis ihrer Typen (Datei-Endung) ausgewählt. Es werden nur Dateien berücksichtig die auf " +
                "Festplatten oder Partition mit dem NTFS Dateisystem gesichert sind";

            //Error pages
            SaveAsAttentionText =
                "Bitte beachten Sie, daß die ausgewählte Festplatte oder Partition nicht mit dem NTFS Dateisystem formatiert ist. " +
                "Ihre Sicherung ist dadurch auf eine maximale Größe von ca. 4GB beschränkt.";

            RestoreInfoHeader = " Sicherungsauftrag - Abschluss";




            RestoreBrowserTopic = " Sicherungsauftrag - Durchsuchen";

            RestoreHeader = " Sicherungsauftrag - Wiederherstellung";

            SettingsTooltipUpdate = "Jetzt nach updates suchen.";
            SettingsTooltipUpdateTitle = "Update";

            GeneralAttention = "Achtung!";

            
            OptionalAttentionText = "Die Eingaben für das Passwort stimmen nicht überein.";

            RestoreProgressRemaining = "Dateien verbleibend";

            RestoreInfoSaveAs = "Dateien speichern unter...";
            RestoreInfoSaveOverride = "Dateien Überschreiben";
            RestoreInfoSaveTopic = "Speicheroptionen";
            RestoreInfoSize = "Größe: ";
            RestoreInforFileCount = "Anzahl Dateien: ";
            RestoreInfoTopic = "Eigenschaften";

            HelpRestoreBrowserTitle = "title";
            HelpRestoreBrowserText = "text";
            BackupDetailFileProperties = "Eigenschaften";
            IntervalSelection_Topic = "Intervall";
            PasswordSetterTopic = "Passwortschutz";
            RestoreMainVersions = "Versionen";
            HelpRestoreTitle = "Clever Title";
            HelpRestoreText = "Clever Text";
            RestoreRestoreTopic = "Wiederherstellung";
            OverviewBackupInProgress = "Prozess läuft: ";
            BuyFormTitle = "Testversion";
            RestoreUnkownJobName = "Unbekannter Sicherungsauftrag";

            RestoreSelected = "Auswahl an Dateien";
            RestoreAll = "Die gesamte Sicherung";

            SettingsView_Miscellaneous = "Sonstiges";

            SettingsView_Graphic = "Hardwarebeschleunigung deaktiveren";

            SettingsView_Graphic_Tooltip = "Deaktivieren Sie die Hardwarebeschleunigung wenn die Benutzeroberfläche teilweise schwarz wird.";

            // This is the last default StdLoad sets. Any property not assigned above it keeps its
            // prior value.
            RestoreWarning =
                "Wenn Sie Systemdateien des laufenden Windows Betriebsystem überschreiben wird Ihr Betriebsystem nicht mehr funktionieren. Bitte beachten Sie auch dem Hinweiss im Benutzerhandbuch dazu!";


        }

        /// <summary>
        /// Replaces every public, instance, string-typed property declared on Language with the
        /// entry Settings.Language.GetEntry returns for that property's name. For example,
        /// BackupView_Size is read from the entry keyed "BackupView_Size". The assignment is
        /// unconditional, so whether a StdLoad default survives depends on what GetEntry returns
        /// for a key it lacks. Afterwards a change event is raised for every public property.
        /// </summary>
        public void Load()
        {
            // DeclaredOnly limits the scan to properties written in Language itself, and the
            // String type check skips any other property type. The Select passes items through
            // unchanged.
            foreach (var property in typeof(Language).GetProperties(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.DeclaredOnly).ToArray().Select(item => item).Where(
                    property => property.PropertyType == typeof (String)))
            {
                // The null third argument to SetValue means no index, which suits these
                // non-indexed properties. If GetEntry or SetValue throws, the properties already
                // visited keep their new values, the rest keep their old ones, and no change
                // events are raised.
                property.SetValue(this, Settings.Language.GetEntry(property.Name), null);
            }
            // Runs once after all the assignments rather than once per property. Listeners
            // therefore see a single burst of events only when the whole set of texts is in place.
            allPropertyChanged();
        }
    }
}
