/*
 * Builds the results screen after a run from an Analytics object. The constructor copies counts,
 * savings and time into bindable properties, records the savings in history and sums the used
 * space of each distinct scanned drive. It then calls init, which unlocks navigation, wires the
 * three commands and, when analytics is present, writes a protocol file of the run to the local
 * application data folder. The commands later open that file, return to the OneClick view, or hand
 * the savings to the share dialog through the shared Mediator.
 */
namespace FileFusion.ViewModel.ViewModels
{
  using System;
  using System.IO;
  using System.Windows;
  using System.Windows.Input;

  using AbCommons.Commands;
  using AbCommons.Helper;
  using AbCommons.ViewModels;

  using AbDefault;

  using FileFusion.Helper;
  using FileFusion.Model.Enum;
  using FileFusion.Model.Mediator;
  using FileFusion.Properties;

  using FusionLogic.Models;

  public class ReportViewModel : BaseViewModel
  {
    /// <summary>
    /// Every count keeps its default value here, and reportPath stays null.
    /// </summary>
    public ReportViewModel()
    {
      this.init();
    }

    public ReportViewModel(Analytics analytics)
    {
      this.analytics = analytics;
      this.Savings = analytics.ActualSavings;

      var myNewHistory = new HistoryHelper();
      // Each report built from analytics adds its savings to the history once, in this
      // constructor.
      myNewHistory.AddToHistory(this.Savings);

      this.UpgradeNow = $"";

      // IsReportValid is false when the duplicate count is zero or negative. That case also
      // collapses IsTrialVersion25Visibility.
      if (analytics.TotalDuplicates > 0)
      {
        this.IsReportValid = true;
      }
      else
      {
        this.IsReportValid = false;
        this.IsTrialVersion25Visibility = Visibility.Collapsed;
      }

      // 104857600 is 100 × 1024 × 1024. A saving of exactly 104857600 is not shareable, but
      // 104857601 is.
      if (this.Savings > 104857600)
      {
        this.IsShareable = true;
      }
      else
      {
        this.IsShareable = false;
      }

      this.TotalTime = analytics.TotalTime;
      // Negative counts from analytics are clamped to 0. ProcessedDuplicates then reads, for
      // example, "3 / 5" for three replacements out of five duplicates.
      this.TotalDuplicates = analytics.TotalDuplicates > 0 ? analytics.TotalDuplicates : 0;
      this.TotalReplacements = analytics.Replacements > 0 ? analytics.Replacements : 0;
      this.ProcessedDuplicates = this.TotalReplacements + " / " + this.TotalDuplicates;

      if (analytics.IsUndoAvailable)
      {
        this.UndoStatus = (string)Application.Current.FindResource("FileFusion.Report.File.UndoAvailable");
      }
      else
      {
        this.UndoStatus = (string)Application.Current.FindResource("FileFusion.Report.File.UndoNotAvailable");
      }
      // TotalSpace adds used space (total size minus free space) once per drive letter. For
      // sources C:\Users and C:\Data, only the first adds C's usage, and the ALL entry is skipped
      // entirely.
      foreach (var currentSource in analytics.ScannedSources)
      {
        // CheckForAlreadyScannedDrives records the letter before DriveInfo is tried. If this drive
        // fails, a later source on the same letter is not retried.
        if (!currentSource.Equals(ScanLocation.ALL.ToString()) && !this.CheckForAlreadyScannedDrives(currentSource))
        {
          try
          {
            var drive = new DriveInfo(currentSource);
            // Drives that are not ready, or are neither fixed nor removable (such as network or
            // optical drives), add nothing to TotalSpace.
            if (drive.IsReady && (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable))
            {
              this.TotalSpace += (drive.TotalSize - drive.TotalFreeSpace);
            }
            else
            {
              AbstractApplication.Log.Info("Not able to retrieve drive infos");
            }
          }
          catch (Exception ex)
          {
            AbstractApplication.Log.Info(ex.Message);
          }
        }
      }

      // SavingsHighlight holds the same value as Savings.
      this.SavingsHighlight = analytics.ActualSavings;

      // Must run after analytics is assigned, because CreateAndStoreProtocol dereferences it. The
      // parameterless constructor leaves analytics null, so no protocol is written there.
      init();
    }



    public bool IsTrialVersion
    {
      get
      {
        return false;
      }
    }

    private Visibility _isTrialVersionVisibility = Visibility.Collapsed;

    public Visibility IsTrialVersion25Visibility
    {
      get
      {
        return this._isTrialVersion25Visibility;
      }

      set
      {
        this.SetProperty(ref this._isTrialVersion25Visibility, value, nameof(IsTrialVersion25Visibility));
      }
    }

    private Visibility _isTrialVersion25Visibility = Visibility.Collapsed;

    public Visibility IsTrialVersionVisibility
    {
      get
      {
        return this._isTrialVersionVisibility;
      }

      set
      {
        this.SetProperty(ref this._isTrialVersionVisibility, value, nameof(IsTrialVersionVisibility));
      }
    }

    public string UpgradeNow
    {
      get
      {
        return this._upgradeNow;
      }

      set
      {
        this.SetProperty(ref this._upgradeNow, value, nameof(UpgradeNow));
      }
    }

    public string UndoStatus
    {
      get
      {
        return this._undoStatus;
      }

      set
      {
        this.SetProperty(ref this._undoStatus, value, nameof(UndoStatus));
      }
    }


    public bool IsReportValid
    {
      get
      {
        return this._isReportValid;
      }

      set
      {
        this.SetProperty(ref this._isReportValid, value, nameof(IsReportValid));
      }
    }

    public bool IsShareable
    {
      get
      {
        return this._isShareable;
      }

      set
      {
        this.SetProperty(ref this._isShareable, value, nameof(IsShareable));
      }
    }

    private IMediator mediator;

    /// <summary>
    /// Null when the parameterless constructor is used. CreateAndStoreProtocol and ShareResult both
    /// read it.
    /// </summary>
    private Analytics analytics;

    /// <summary>
    /// Path of the file written by CreateAndStoreProtocol; ShowProtocol opens this path.
    /// </summary>
    private string reportPath;

    public long SavingsHighlight
    {
      get
      {
        return this._savingsHighlight;
      }

      set
      {
        this.SetProperty(
          ref this._savingsHighlight, value, nameof(SavingsHighlight));
      }
    }

    public string ProcessedDuplicates
    {
      get
      {
        return this._processedDuplicates;
      }

      set
      {
        this.SetProperty(ref this._processedDuplicates, value, nameof(ProcessedDuplicates));
      }
    }

    public long TotalReplacements
    {
      get
      {
        return this._totalReplacements;
      }

      set
      {
        this.SetProperty(ref this._totalReplacements, value, nameof(TotalReplacements));
      }
    }

    public long TotalDuplicates
    {
      get
      {
        return this._totalDuplicates;
      }

      set
      {
        this.SetProperty(ref this._totalDuplicates, value, nameof(TotalDuplicates));
      }
    }

    public long TotalSpace
    {
      get
      {
        return this._totalSpace;
      }

      set
      {
        this.SetProperty(ref this._totalSpace, value, nameof(TotalSpace));
      }
    }

    public TimeSpan TotalTime
    {
      get
      {
        return this._totalTime;
      }

      set
      {
        this.SetProperty(ref this._totalTime, value, nameof(TotalTime));
      }
    }

    public long Savings
    {
      get
      {
        return this._savings;
      }

      set
      {
        this.SetProperty(ref this._savings, value, nameof(Savings));
      }
    }

    public ICommand ShareCommand { get; set; }

    public ICommand GotoStartScreenCommand { get; set; }

    public ICommand ShowProtocolCommand { get; set; }

    private long _savings;
    private TimeSpan _totalTime;
    private long _totalSpace;
    private long _totalDuplicates;
    private long _totalReplacements;
    private string _processedDuplicates;
    private long _savingsHighlight;
    private bool _isShareable;
    private bool _isReportValid;
    private string _undoStatus;
    private string _upgradeNow;

    /// <summary>
    /// Unlocks navigation, wires the commands and writes the protocol file when analytics is set,
    /// so every report built from a run creates a new file on disk.
    /// </summary>
    private void init()
    {
      // Mediator.Instance is shared, so notifications sent from here reach colleagues registered
      // elsewhere, such as ShareDialogViewModel.
      this.mediator = Mediator.Instance;

      this.mediator.NotifyColleagues(MediatorToken.UnlockNavigation);

      this.ShareCommand = new RelayCommand(this.ShareResult);
      this.GotoStartScreenCommand = new RelayCommand(this.GotoStartScreen);
      this.ShowProtocolCommand = new RelayCommand(this.ShowProtocol);
      if (this.analytics != null)
      {
        this.CreateAndStoreProtocol();
      }
    }

    private void ShowProtocol(object obj)
    {
      // Opens the protocol in Notepad. reportPath is only set once CreateAndStoreProtocol has run.
      System.Diagnostics.Process.Start("notepad.exe", this.reportPath);
    }

    private void GotoStartScreen(object obj)
    {
      // Shows navigation, marks OneClick as the current category, then switches the view to it, in
      // that order.
      this.mediator.NotifyColleagues(MediatorToken.ShowNavigation);
      this.mediator.NotifyColleagues(MediatorToken.CurrentNavigationCategory, View.OneClick);
      this.mediator.NotifyColleagues(MediatorToken.ChangeView, View.OneClick);
    }

    private void ShareResult(object obj)
    {
      // Savings are sent before the dialog is shown, so its text is already formatted when it
      // appears. ShareDialogViewModel unboxes this value as long.
      this.mediator.NotifyColleagues(MediatorToken.SetShareInformation, this.analytics.ActualSavings);
      this.mediator.NotifyColleagues(MediatorToken.ShowShareDialog);
    }

    /// <summary>
    /// Drive letters counted so far, stored as the first character of each source. Comparison is
    /// case-sensitive.
    /// </summary>
    private System.Collections.Generic.List<string> alreadyScannedDrives = new System.Collections.Generic.List<string>();

    /// <summary>
    /// This is not a pure check. For a letter seen before it returns true; otherwise it records the
    /// letter and returns false. So the first call for a drive returns false and later calls return
    /// true.
    /// </summary>
    private bool CheckForAlreadyScannedDrives(string drive)
    {
      // The source must be non-empty, or Substring throws ArgumentOutOfRangeException.
      var driveToCheck = drive.Substring(0, 1);
      if (this.alreadyScannedDrives.Contains(driveToCheck))
      {
        return true;
      }
      else
      {
        this.alreadyScannedDrives.Add(driveToCheck);
      }

      return false;
    }

    private void CreateAndStoreProtocol()
    {
      AbstractApplication.Log.Info("Create and Store Protocol");

      this.reportPath = "";

      // Slot layout for R replaced and S skipped files: 0 header, 1 blank, 2 sources, 3 time, 4
      // status, 5 savings, 6 duration, 7 replacement count, 8 failed count, 9 blank, 10 list
      // header, 11 to R+10 replaced groups, R+12 blank, R+13 failed header, then the S failed
      // lines. With R=2 and S=1 the array has 17 slots, and the failed line lands in slot 16.
      string[] fileContent = new string[14 + this.analytics.ReplacedFiles.Count + this.analytics.SkippedFiles.Count];
      var localAppData = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation);
      var appName = Settings.Default.AppName;
      var version = Settings.Default.Version.ToString();
      // Captured once so the time inside the protocol and the time in its file name agree.
      var executionDate = DateTime.Now;

      // Only FormatException is caught around these steps. A missing resource key or any other
      // exception ends the method before anything is written to disk.
      try
      {
        fileContent[0] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Header"), appName, version);
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[0] " + ex.Message);
      }

      fileContent[1] = "";

      var sources = "";
      // Each source is prefixed by a space, so sources C:\ and D:\ become " C:\ D:\".
      foreach (var source in this.analytics.ScannedSources)
      {
        sources = sources + " " + source;
      }

      try
      {
        fileContent[2] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Sources"), sources) + " SafeScan: " + this.analytics.SafeScan.ToString();
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[2] " + ex.Message);
      }

      try
      {
        fileContent[3] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Time"), executionDate.ToString("yyyy-MM-dd HH:mm:ss"));
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[3] " + ex.Message);
      }

      try
      {
        // A cancel in either the scan or the replacement marks the whole run as canceled.
        if (this.analytics.ReplacementCanceled || this.analytics.ScanCanceled)
        {
          fileContent[4] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Status"), string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Status.Canceled")));
        }
        else
        {
          fileContent[4] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Status"), string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Status.Successful")));
        }
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[4] " + ex.Message);
      }

      // Slots 5, 7 and 8 are formatted outside any try, so a FormatException from these resources
      // leaves the method.
      fileContent[5] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.AchievedSavings"), this.analytics.ActualSavings);

      try
      {
        fileContent[6] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.NeededTime"), this.analytics.TotalTime);
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[6] " + ex.Message);
      }

      fileContent[7] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.Count"), this.analytics.Replacements);
      fileContent[8] = string.Format((string)Application.Current.FindResource("FileFusion.Report.File.FailedCount"), this.analytics.NotAppliedReplacements);
      fileContent[9] = "";

      try
      {
        fileContent[10] = (string)Application.Current.FindResource("FileFusion.Report.File.ListOfFilesHeader") + " - (" + (string)Application.Current.FindResource("FileFusion.Report.File.Explanation") + ")" + Environment.NewLine;
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error at fileContent[10] " + ex.Message);
      }

      var count = 0;
      foreach (var element in this.analytics.ReplacedFiles)
      {
        try
        {
          // The rights shown come from the first rule present, checked in this order: current
          // user, user, admin. With none present, a dash is shown.
          string accessrights = "";
          FusionFileSecurity sec = new FusionFileSecurity(element.Key);
          if (sec.CurrentUserAccessRule != null)
          {
            accessrights = sec.CurrentUserAccessRule.FileSystemRights.ToString();
          }
          else if (sec.UserAccessRule != null)
          {
            accessrights = sec.UserAccessRule.FileSystemRights.ToString();
          }
          else if (sec.AdminAccessRule != null)
          {
            accessrights = sec.AdminAccessRule.FileSystemRights.ToString();
          }
          else
          {
            accessrights = "-";
          }

          // One slot holds a whole group: the original path with its rights, then each duplicate
          // path on its own line. The trailing newline, plus the one WriteAllLines adds, leaves a
          // blank line after each group.
          fileContent[count + 11] = (string)Application.Current.FindResource("FileFusion.Report.File.OriginalFile") + ": " + element.Key + " (" + accessrights + ")" + Environment.NewLine;
        }
        catch (FormatException ex)
        {
          AbstractApplication.Log.Error("Error in OriginalFilePath " + ex.Message);
        }

        for (var i = 0; i < element.Value.Count; i++)
        {
          try
          {
            fileContent[count + 11] += element.Value[i] + Environment.NewLine;
          }
          catch (FormatException ex)
          {
            AbstractApplication.Log.Error("Error in showing path." + ex.Message);
          }
        }
        count++;
      }

      // Offsets here start at 12, not 11, so slot R+11 stays null, and WriteAllLines writes it as
      // an empty line.
      fileContent[this.analytics.ReplacedFiles.Count + 12] = "";
      fileContent[this.analytics.ReplacedFiles.Count + 13] = (string)Application.Current.FindResource("FileFusion.Report.File.ListOfFailedFilesHeader");

      // Add failed files to report protocol.
      for (var i = 0; i < this.analytics.SkippedFiles.Count; i++)
      {
        // Failed files are numbered from 1, so the first reads "1 - " followed by the skipped
        // path.
        fileContent[i + this.analytics.ReplacedFiles.Count + 14] = (i + 1) + " - " + this.analytics.SkippedFiles[i];
      }

      try
      {
        // The time uses hyphens instead of colons because Windows file names cannot contain
        // colons. The name is FileLog, a space, the timestamp, then .rtf.
        this.reportPath = localAppData + "\\FileLog " + executionDate.ToString("yyyy-MM-dd HH-mm-ss") + ".rtf";
      }
      catch (FormatException ex)
      {
        AbstractApplication.Log.Error("Error for localpath: " + ex.Message);
      }
      var duplicateFileCount = 0;

      // While that name exists, a counter is inserted as FileLog[1], FileLog[2] and so on,
      // directly before the timestamp with no space, until a free name is found.
      while (File.Exists(this.reportPath))
      {
        duplicateFileCount++;
        try
        {
          this.reportPath = localAppData + "\\FileLog" + "[" + duplicateFileCount + "]" + executionDate.ToString("yyyy-MM-dd HH-mm-ss") + ".rtf";
        }
        catch (FormatException ex)
        {
          AbstractApplication.Log.Error("Error for reportpath: " + ex.Message);
        }
      }

      // File.WriteAllLines creates or overwrites the file. An IOException or a missing folder here
      // is not caught.
      File.WriteAllLines(this.reportPath, fileContent);
    }
  }
}
