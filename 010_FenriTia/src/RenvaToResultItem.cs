using Microsoft.Win32;
using System;

namespace FenriTia {
  /// <summary>
  /// Represents one result of a registry scan
  /// </summary>
  public class RenvaToResultItem {
    private readonly RegistryHive _registryHive;
    /// <summary>
    /// Hive
    /// </summary>
    public RegistryHive RegistryHive { get { return _registryHive; } }
    private readonly RegistryView _registryView;
    /// <summary>
    /// Registry View
    /// </summary>
    public RegistryView RegistryView { get { return _registryView; } }
    private readonly string _key;
    /// <summary>
    /// Path without the root
    /// </summary>
    public string Key { get { return _key; } }
    private readonly string _value;
    /// <summary>
    /// Value path
    /// </summary>
    public string Value { get { return _value; } }
    private readonly string _valueName;
    /// <summary>
    /// Value name
    /// </summary>
    public string ValueName { get { return _valueName; } }
    private readonly string _data;
    /// <summary>
    /// (Most common) Data of the value.
    /// In some cases there might be more (e.g.: a list of paths to be searched for files).
    /// </summary>
    public string Data { get { return _data; } }
    private readonly RenvaToTypeEnum _scanType;
    /// <summary>
    /// The scanner type
    /// </summary>
    public RenvaToTypeEnum ScanType { get { return _scanType; } }
    /// <summary>
    /// The only field settable after construction. CleanTheRegistry deletes only items where it is
    /// true.
    /// </summary>
    private bool _shouldBeCleaned;
    /// <summary>
    /// Should the cleaner delete this item?
    /// </summary>
    public bool ShouldBeCleaned {
      get { return _shouldBeCleaned; }
      set { _shouldBeCleaned = value; }
    }
    private MelvaTroActionEnum _cleanAction;
    /// <summary>
    /// Action the CleaningMethod should do.
    /// Determined by the scanner.
    /// </summary>
    public MelvaTroActionEnum CleanAction { get { return _cleanAction; } }

    /// <summary>
    /// Everything but ShouldBeCleaned is fixed here. By default an item deletes a value and is
    /// selected for cleaning. The value parameter comes before registryView, and valueName is last.
    /// </summary>
    public RenvaToResultItem(RegistryHive registryHive, string key, string value, RegistryView registryView, RenvaToTypeEnum scanType, MelvaTroActionEnum melvaTroActionEnum = MelvaTroActionEnum.CleanValue, bool shouldBeCleaned = true, string valueName = "") {
      _key = key;
      _value = value;
      _valueName = valueName;
      _scanType = scanType;
      _registryView = registryView;
      _registryHive = registryHive;
      _shouldBeCleaned = shouldBeCleaned;
      _cleanAction = melvaTroActionEnum;
    }

    public override string ToString() {
      return Key + "\\" + ValueName;
    }

    /// <summary>
    /// Key used for the exclusion list. For example, LocalMachine, "Software\App" and "Path" give
    /// HKEY_LOCAL_MACHINE\Software\App\Path. An unlisted hive leaves the prefix empty, and with no
    /// value name the string ends in a backslash.
    /// </summary>
    internal string ToCompleteString() {
      string s = "";
      switch (_registryHive) {
        case RegistryHive.ClassesRoot:
          s = "HKEY_CLASSES_ROOT";
          break;
        case RegistryHive.CurrentUser:
          s = "HKEY_CURRENT_USER";
          break;
        case RegistryHive.LocalMachine:
          s = "HKEY_LOCAL_MACHINE";
          break;
        case RegistryHive.Users:
          s = "HKEY_USERS";
          break;
        case RegistryHive.PerformanceData:
          s = "HKEY_PERFORMANCE_DATA";
          break;
        case RegistryHive.CurrentConfig:
          s = "HKEY_CURRENT_CONFIG";
          break;
        case RegistryHive.DynData:
          s = "HKEY_DYN_DATA";
          break;

      }
      s += @"\" + Key + @"\" + ValueName;
      return s;
    }
  }
}
