/*
 * Wraps a set of registry scanners and the cleaning step that follows them, for use by a GUI. Init
 * finds every IScanner type in this assembly and also creates the blacklist and the backup object;
 * ScanRegistry runs the scanners in turn and collects what they report, except entries that are on
 * the blacklist. CleanTheRegistry backs up the chosen items, deletes them, and adds any entry it
 * fails to delete to the blacklist. Progress, results and completion reach the GUI only through
 * events and PropertyChanged, and _justScanned ties the scan and clean steps together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using FenriTia.Events;
using FenriTia.Interfaces;
using ZenvaViaWrapper;
using ZenvaViaWrapper.Backup;
using ZenvaViaWrapper.Backup.Model;
using ZenvaViaWrapper.Backup.SystemRestore;
using AbSettings;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace FenriTia {
  /// <summary>
  /// Basic wrapper for GUI
  /// </summary>
  public class AbScanner : INotifyPropertyChanged {
    /// <summary>
    /// Native registry calls used by DeleteEntryHarder, which acts on a raw handle from
    /// RegCreateKeyEx rather than on the managed RegistryKey API.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "RegDeleteKey", CharSet = CharSet.Auto, BestFitMapping = false)]
    internal static extern int RegDeleteKey(SafeRegistryHandle hKey, string lpSubKey);

    [DllImport("advapi32.dll", EntryPoint = "RegDeleteValue", CharSet = CharSet.Auto, BestFitMapping = false)]
    internal static extern int RegDeleteValue(SafeRegistryHandle hKey, string lpValueName);

    /// <summary>
    /// RegCreateKeyEx opens the subkey, or creates it if it does not exist, and hands back the
    /// handle that the delete calls then act on.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "RegCreateKeyEx", SetLastError = true)]
    private static extern int RegCreateKeyEx(int hKey, string lpSubKey, int Reserved, string lpClass,
                                             RegOption dwOptions, RegSAM samDesired,
                                             SECURITY_ATTRIBUTES lpSecurityAttributes, out SafeRegistryHandle phkResult,
                                             out RegResult lpdwDisposition);

    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
    public static extern int RegCloseKey(IntPtr hKey);

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event ScannerGotDirtyEvent OnScannerDirty = () => { };
    public event ScanProgressEvent OnScannerProgress = delegate { };
    public event EntryFoundEvent OnEntryFound = delegate { };
    public event EntryDeletedEvent OnEntryDeleted = delegate { };
    public event ScanFinishedEvent OnScannerFinished = () => { };
    public event CleaningFinishedEvent OnCleaningFinished = () => { };

    /// <summary>
    /// Both counters are shared with ReportScanProgress, so progress raised from inside a scanner
    /// carries the outer position, such as scanner 2 of 5.
    /// </summary>
    private int _overallSteps = 0;
    private int _currentStep = 0;
    private ObservableCollection<IScanner> _scanners;
    private ObservableCollection<RenvaToResultItem> _resultItems;
    /// <summary>
    /// Set when a scan completes and cleared after cleaning. While it is set, changing any
    /// scanner's ShouldExecute raises OnScannerDirty.
    /// </summary>
    private bool _justScanned;
    private ZenvaViaBlacklist _registryBlacklist;
    private ZenvaViaBackup _registryBackup;

    /// <summary>
    /// The setter raises no PropertyChanged. ScanRegistry raises it for "ResultItems" itself once
    /// every scanner has run.
    /// </summary>
    public ObservableCollection<RenvaToResultItem> ResultItems {
      get { return _resultItems; }
      set { _resultItems = value; }
    }

    public ObservableCollection<IScanner> Scanners {
      get { return _scanners; }
      set {
        _scanners = value;
        InvokePropertyChanged("Scanners");
      }
    }

    /// <summary>
    /// Must run before ScanRegistry or CleanTheRegistry, because both use the scanners, blacklist
    /// and backup object created here.
    /// </summary>
    public void Init(string blacklistFilePath)
    {
      Scanners = new ObservableCollection<IScanner>(GetAllScanners());
      ResultItems = new ObservableCollection<RenvaToResultItem>();
      _registryBlacklist = new ZenvaViaBlacklist(blacklistFilePath);
      _registryBackup = new ZenvaViaBackup();
      _justScanned = false;
    }

    private List<IScanner> GetAllScanners() {
      List<IScanner> classes = new List<IScanner>();
      // Creates one instance of each type in this assembly that implements IScanner and has a
      // public parameterless constructor, and keeps only those whose CanExecute is true.
      var instances =
          Assembly.GetExecutingAssembly().GetTypes().Where(
              t => t.GetInterfaces().Contains(typeof(IScanner)) && t.GetConstructor(Type.EmptyTypes) != null).Select(
                  t => Activator.CreateInstance(t) as IScanner).Where(p => p.CanExecute);
      foreach (IScanner instance in instances) {
        instance.OnShouldExecuteChanged += instance_OnShouldExecuteChanged;
        classes.Add(instance);
      }
      return classes;
    }

    void instance_OnShouldExecuteChanged() {
      if (_justScanned) {
        OnScannerDirty();
      }
    }

    [HandleProcessCorruptedStateExceptions]
    public void ScanRegistry() {
      // The collection is replaced before the count check, so even a scan that throws leaves an
      // empty result list behind.
      ResultItems = new ObservableCollection<RenvaToResultItem>();
      if (Scanners.Count < 1) {
        throw new FieldAccessException("Call Init() first and add at least one scanner implementing the IScanner interface.");
      }
      _overallSteps = Scanners.Count;
      _currentStep = 0;

      foreach (IScanner scanner in Scanners) {
        _currentStep++;
        scanner.OnScanProgress += ReportScanProgress;
        scanner.OnEntryFound += EntryFound;
        try {
          // Scanners whose ShouldExecute is off are skipped, but they still count as a step and
          // still report progress.
          if (scanner.CanExecute && scanner.ShouldExecute) {
            scanner.Execute();
          }
          // Worked example: with 3 scanners, after the second one the value is 2/3*100 = 66.67,
          // which Convert.ToInt32 rounds to 67. The last scanner always yields 100.
          OnScannerProgress(new ScanProgressEventArgs { OverallSteps = _overallSteps, CurrentStep = _currentStep, Percentage = _currentStep > 0 ? Convert.ToInt32((Convert.ToDouble(_currentStep) / Convert.ToDouble(_overallSteps)) * 100) : 0 });
        }
        catch (Exception ex) {
          // A failing scanner does not stop the scan. Its exception is passed on in the progress
          // event and the loop moves on to the next scanner.
          OnScannerProgress(new ScanProgressEventArgs { OverallSteps = _overallSteps, CurrentStep = _currentStep, Exception = ex, Percentage = _currentStep > 0 ? Convert.ToInt32((Convert.ToDouble(_currentStep) / Convert.ToDouble(_overallSteps)) * 100) : 0 });
        }
        // Unsubscribing here keeps a later scan from stacking duplicate handlers on the same
        // scanner instance.
        scanner.OnScanProgress -= ReportScanProgress;
        scanner.OnEntryFound -= EntryFound;
      }
      InvokePropertyChanged("ResultItems");
      OnScannerFinished();
      _justScanned = true;
    }

    public void AddEntryToBlackList(string registryPath, RegistryView registryViewType) {
      _registryBlacklist.Add(registryPath, registryViewType);
    }

    [HandleProcessCorruptedStateExceptions]
    public void CleanTheRegistry(string backupFolder, List<RenvaToResultItem> resultItems) {
      int maxNum = resultItems.Count;
      int currentStep = 0;
      long backupId = 0;

      // Backup
      Directory.CreateDirectory(backupFolder);
      List<ZenvaViaBackupItem> backupItems = new List<ZenvaViaBackupItem>();
      foreach (RenvaToResultItem renvaToResultItem in resultItems) {
        ZenvaViaBackupItem backupItem = new ZenvaViaBackupItem(renvaToResultItem.RegistryView, renvaToResultItem.RegistryHive, renvaToResultItem.Key, renvaToResultItem.ValueName, renvaToResultItem.Value);
        backupItems.Add(backupItem);
      }
      _registryBackup.StartBackup(backupFolder, backupItems, out backupId);

      // Cleanup
      foreach (RenvaToResultItem renvaToResultItem in resultItems) {
        currentStep++;
        if (renvaToResultItem.ShouldBeCleaned) {
          // An entry that cannot be deleted is blacklisted, so later scans stop reporting it
          // through EntryFound.
          if (!DeleteEntry(renvaToResultItem)) {
            _registryBlacklist.Add(renvaToResultItem.ToCompleteString(), renvaToResultItem.RegistryView);
          }
        }
        // Progress counts every item, whether it was cleaned or not, so the step count ends at
        // resultItems.Count.
        OnEntryDeleted(new EntryDeletedEventArgs { CurrentStep = currentStep, OverallSteps = maxNum });
      }
      AbSystemBackup.EndRestore(backupId);
      Thread.Sleep(2000);
      OnCleaningFinished();
      _registryBlacklist.Save();
      // The clear is queued on the WPF dispatcher, so it runs on the UI thread and completes after
      // this method returns.
      Application.Current.Dispatcher.BeginInvoke(new Action(() => {
        ResultItems.Clear();
      }));
      _justScanned = false;
    }

    [HandleProcessCorruptedStateExceptions]
    private bool DeleteEntry(RenvaToResultItem renvaToResultItem) {
      if (renvaToResultItem == null) {
        return false;
      }

      // Only CleanValue attempts a deletion. CleanKey and unknown actions return false, which
      // makes the caller blacklist those items.
      switch (renvaToResultItem.CleanAction) {
        case MelvaTroActionEnum.CleanKey:
          return false;
        case MelvaTroActionEnum.CleanValue:
          try {
            return DeleteEntryHarder(renvaToResultItem);
          }
          catch (Exception ex) {
            AbSettings.G.log(ex);
            return false;
          }
        default:
          return false;
      }
    }

    /// <summary>
    /// Try harder to delete stubborn entry
    /// </summary>
    /// <param name="renvaToResultItem"></param>
    /// <returns>true if success</returns>
    private bool DeleteEntryHarder(RenvaToResultItem renvaToResultItem) {
      SafeRegistryHandle hKey = null;
      RegResult lpdwDisposition;
      RegistryKey registryKey;
      int registryErrorCode;
      int errorCode;
      try {
        registryKey = RegistryKey.OpenBaseKey(renvaToResultItem.RegistryHive, renvaToResultItem.RegistryView);
        hKey = null;
        // Opens the key under the base key for the item's hive and view, using the BackupRestore
        // option with an empty access mask. Any nonzero result throws, and the exception is logged
        // below.
        registryErrorCode = RegCreateKeyEx(registryKey.Handle.DangerousGetHandle().ToInt32(), renvaToResultItem.Key, 0, null, RegOption.BackupRestore, 0, null, out hKey, out lpdwDisposition);
        if (registryErrorCode != 0)
          throw new Win32Exception(Marshal.GetLastWin32Error());

        errorCode = 0;
        switch (renvaToResultItem.CleanAction) {
          case MelvaTroActionEnum.CleanKey:
            errorCode = RegDeleteKey(hKey, renvaToResultItem.Key);
            break;
          case MelvaTroActionEnum.CleanValue:
            // An item named "Default" is mapped to the empty value name, which Win32 uses for a
            // key's default value.
            errorCode = RegDeleteValue(hKey, (renvaToResultItem.ValueName.Equals("Default") ? "" : renvaToResultItem.ValueName));
            break;
          default:
            break;
        }
        // Code 2 is ERROR_FILE_NOT_FOUND: a value that is already gone counts as a successful
        // delete.
        if (errorCode != 0 && errorCode != 2)
          throw new Win32Exception(errorCode);
      }
      catch (Exception ex) {
        AbSettings.G.log(ex);
        return false;
      }
      return true;
    }
    private void EntryFound(RenvaToResultItem resultData) {
      // Entries are matched against the blacklist by the full "HIVE\Key\ValueName" string together
      // with the registry view. Listed ones are neither announced nor added.
      if (!_registryBlacklist.IsListed(resultData.ToCompleteString(), resultData.RegistryView)) {
        OnEntryFound(resultData);
        ResultItems.Add(resultData);
      }
    }

    private void ReportScanProgress(ScanProgressEventArgs e)
    {
      // Overwrites the scanner's own step fields with the outer counters before forwarding the
      // event, and leaves the scanner's Percentage as it is.
      e.OverallSteps = _overallSteps;
      e.CurrentStep = _currentStep;
      OnScannerProgress(e);
    }

    #region NotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    private void InvokePropertyChanged(string propertyName) {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion NotifyPropertyChanged

    #region Nested type: SECURITY_ATTRIBUTES

    /// <summary>
    /// Sequential layout mirrors the native structure. Here it is only ever passed as null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class SECURITY_ATTRIBUTES {
      internal int nLength;
      internal unsafe byte* pSecurityDescriptor = null;
      internal int bInheritHandle;
    }

    #endregion

    #region Nested type: RegOption

    /// <summary>
    /// Values match the Win32 REG_OPTION_* flags passed as dwOptions to RegCreateKeyEx.
    /// </summary>
    [Flags]
    public enum RegOption {
      NonVolatile = 0,
      Volatile = 1,
      CreateLink = 2,
      BackupRestore = 4,
      OpenLink = 8
    }

    #endregion

    #region Nested type: RegResult

    /// <summary>
    /// Disposition reported by RegCreateKeyEx: whether the key had to be created or already
    /// existed.
    /// </summary>
    public enum RegResult {
      CreatedNewKey = 1,
      OpenedExistingKey = 2
    }

    #endregion

    #region Nested type: RegSAM

    /// <summary>
    /// Registry access-right masks for samDesired. The WOW64 bits select the 32-bit or 64-bit
    /// registry view.
    /// </summary>
    [Flags]
    public enum RegSAM {
      QueryValue = 0x0001,
      SetValue = 0x0002,
      CreateSubKey = 0x0004,
      EnumerateSubKeys = 0x0008,
      Notify = 0x0010,
      CreateLink = 0x0020,
      WOW64_32Key = 0x0200,
      WOW64_64Key = 0x0100,
      WOW64_Res = 0x0300,
      Read = 0x00020019,
      Write = 0x00020006,
      Execute = 0x00020019,
      AllAccess = 0x000f003f
    }

    #endregion
  }
}
