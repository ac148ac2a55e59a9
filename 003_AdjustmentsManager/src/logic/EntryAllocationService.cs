/*
 * Builds the tweak entries that the adjustments screens show. Most entries pair a localized
 * description from the WPF application resources with a registry target and an interaction style,
 * and the grouped lists all pass through one OS filter. Each get...Entry method creates a fresh
 * AdjustmentSimpleEntry, AdjustmentMultiEntry or AdjustmentCombinedEntry on every call, so callers
 * never share instances. The get...Entries_ group methods add entries in a fixed order and pass
 * the list to filterEntryForOSIncompatibility. That filter keeps only entries whose
 * InCompatibility array does not name the running Windows version, and it returns null instead of
 * an empty list. The logger given to the constructor is handed to each SimpleRegistryItem built
 * here, and every description lookup goes through Application.Current, so the getters need a
 * running WPF application.
 */
using AbCommons.Helper;
using AbLog.Interfaces;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Model.Enum;
using AdjustmentsManager.Models.ActionItems;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static AdjustmentsManager.Model.Entries.AdjustmentSimpleEntry;

namespace AdjustmentsManager.logic
{
    internal partial class EntryAllocationService
    {
        /// <summary>
        /// Logger passed on to every SimpleRegistryItem this class builds; RegistryMaskItem
        /// instances are created without it. It is stored exactly as given, null included, and
        /// nothing in this class replaces it later.
        /// </summary>
        private IAbLog log;

        /// <summary>
        /// Only stores the logger and builds no entries. The service can therefore be constructed
        /// before any resources are needed, as long as the getters run once Application.Current is
        /// available.
        /// </summary>
        public EntryAllocationService(IAbLog log)
        {
            this.log = log;

        }
        #region Helper
        /// <summary>
        /// Walks the list in order and returns the entries whose InCompatibility array does not
        /// contain WindowsVersionHelper.Version, so the array lists the versions on which an entry
        /// is dropped. Example: getFolderSortEntry lists Version7 and Version6, so on Version7
        /// Contains is true and the entry is left out, while on Version8 it is kept. Entries with
        /// an empty array are kept on every version.
        /// </summary>
        private List<object> filterEntryForOSIncompatibility(List<object> entryList)
        {
            List<object> incompatibleEntryList = new List<object>();
            // Input order is preserved in the result, so the order of Add calls in each group
            // method is the display order the caller receives.
            foreach (var entry in entryList)
            {
                // GetType() == typeof(...) matches the exact class only, so a subclass instance or
                // any other object type falls through all three branches and is dropped. A null
                // InCompatibility also drops the entry, and a null element in the list makes
                // entry.GetType() throw NullReferenceException.
                if (entry.GetType() == typeof(AdjustmentSimpleEntry) && ((AdjustmentSimpleEntry)entry).InCompatibility != null && !((AdjustmentSimpleEntry)entry).InCompatibility.Contains(WindowsVersionHelper.Version))
                {
                    incompatibleEntryList.Add(entry);
                }
                else if (entry.GetType() == typeof(AdjustmentMultiEntry) && ((AdjustmentMultiEntry)entry).InCompatibility != null && !((AdjustmentMultiEntry)entry).InCompatibility.Contains(WindowsVersionHelper.Version))
                {
                    incompatibleEntryList.Add(entry);
                }
                else if (entry.GetType() == typeof(AdjustmentCombinedEntry) && ((AdjustmentCombinedEntry)entry).InCompatibility != null && !((AdjustmentCombinedEntry)entry).InCompatibility.Contains(WindowsVersionHelper.Version))
                {
                    incompatibleEntryList.Add(entry);
                }
            }
            // An empty result is turned into null, so every group method can return null, for
            // example when each entry it built lists the running version. Callers must handle null
            // as well as a list.
            return incompatibleEntryList != null && incompatibleEntryList.Count > 0 ? incompatibleEntryList : null;
        }
        #endregion

        #region Visulisation
        /// <summary>
        /// Desktop group: the Windows-version watermark entry followed by the recycle-bin entry,
        /// both in the current user hive.
        /// </summary>
        internal List<object> getVisualisationEntries_Desktop()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getShowWinVersionEntry());
            entryList.Add(getIgnoreRecycleBinEntry());            
            // Every group method ends this way, so each one inherits the filter's null-on-empty
            // result.
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD PaintDesktopVersion under Control Panel\Desktop,
        /// with the two choices 0 and 1. The empty InCompatibility array keeps it on every version,
        /// and MustRestart is false.
        /// </summary>
        public AdjustmentSimpleEntry getShowWinVersionEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();

            // FindResource throws when the key is not in the application resources, and the
            // (string) cast throws InvalidCastException if the resource is some other type. The
            // same holds for every description lookup in this class.
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.WinVersionDesktop");
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Control Panel\Desktop", "PaintDesktopVersion", new List<object> { 0, 1 }, log);
            simpleEntry.MustRestart = false;
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;

            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user policy DWORD NoRecycleFiles under the Explorer policies
        /// key, with choices 0 and 1. No restart is flagged, and the empty InCompatibility array
        /// keeps it on all versions.
        /// </summary>
        public AdjustmentSimpleEntry getIgnoreRecycleBinEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.DeleteImmediatly");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoRecycleFiles", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Popup group with five entries in a fixed order. Three of them use RegistryMaskItem and
        /// the desktop quick-info entry uses a SimpleRegistryItem, so one list mixes both registry
        /// item kinds.
        /// </summary>
        internal List<object> getVisualisationEntries_Popup()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getNotificationBalloonEntry());
            entryList.Add(getTitlebarQuickInfoEntry());
            entryList.Add(getQuickInfoAnimationEntry());
            entryList.Add(getFadingNotificationBalloonEntry());
            entryList.Add(getDesktopQuickInfoEntry());

            return filterEntryForOSIncompatibility(entryList);
        }
        #region Popup
        /// <summary>
        /// The registry item is a RegistryMaskItem built from the integer 7 alone, with no hive,
        /// path or logger given here; what the number selects is defined inside RegistryMaskItem.
        /// MustRestart is not assigned, so it keeps whatever value AdjustmentSimpleEntry starts
        /// with.
        /// </summary>
        public AdjustmentSimpleEntry getTitlebarQuickInfoEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.QuickInfoTitlebar");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new RegistryMaskItem(7);
            return simpleEntry;
        }

        /// <summary>
        /// Same shape as the title-bar entry, but the RegistryMaskItem is built from 11. Changing
        /// that number changes which setting the checkmark drives, so it must match what
        /// RegistryMaskItem expects.
        /// </summary>
        public AdjustmentSimpleEntry getQuickInfoAnimationEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.QuickInfoAnimations");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new RegistryMaskItem(11);
            return simpleEntry;
        }

        /// <summary>
        /// Another RegistryMaskItem entry, built from 12. Like the other mask entries it leaves
        /// MustRestart unassigned and is kept on every version.
        /// </summary>
        public AdjustmentSimpleEntry getFadingNotificationBalloonEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.BalloonsFadingEffects");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new RegistryMaskItem(12);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD ShowInfoTip under Explorer\Advanced, with choices
        /// 0 and 1. Unlike its popup siblings it writes a plain value instead of going through
        /// RegistryMaskItem.
        /// </summary>
        public AdjustmentSimpleEntry getDesktopQuickInfoEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.QuickInfoDesktopFiles");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ShowInfoTip", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
        #endregion

        /// <summary>
        /// Checkmark entry for the per-user policy DWORD DisableThumbsDBOnNetworkFolders under
        /// Software\Policies, with choices 0 and 1. MustRestart is left unassigned.
        /// </summary>
        public AdjustmentSimpleEntry getThumbnailEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.Thumbnails");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Policies\Microsoft\Windows\Explorer", "DisableThumbsDBOnNetworkFolders", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
        /// <summary>
        /// Taskbar group: small icons, lock and grouping, in that order, all stored under the
        /// per-user Explorer\Advanced key.
        /// </summary>
        internal List<object> getVisualisationEntries_Taskbar()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getSmallTaskbarIconsEntry());
            entryList.Add(getLockTaskbarEntry());
            entryList.Add(getGroupTaskbarElementsEntry());
            return filterEntryForOSIncompatibility(entryList);
        }
        #region Taskbar
        /// <summary>
        /// ComboBox entry, because TaskbarGlomLevel offers three choices (0, 1 and 2) where the
        /// checkmark entries offer two. The list order is the order of the choices the combo box
        /// can present.
        /// </summary>
        public AdjustmentSimpleEntry getGroupTaskbarElementsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.GroupTaskbar");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.ComboBox;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "TaskbarGlomLevel", new List<object> { 0, 1, 2 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD TaskbarSmallIcons, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getSmallTaskbarIconsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.SmallIcons");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "TaskbarSmallIcons", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD TaskbarSizeMove under Explorer\Advanced, with
        /// choices 0 and 1 and no restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getLockTaskbarEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.LockTaskbar");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "TaskbarSizeMove", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
        #endregion

        internal List<object> getVisualisationEntries_Others()
        {
            List<object> entryList = new List<object>();
            AdjustmentSimpleEntry screenFontEntry = new AdjustmentSimpleEntry();
            screenFontEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.ScreenFontType");
            screenFontEntry.InteractionBehaviour = InteractionBehaviour.ClickButton;
            screenFontEntry.InCompatibility = new WindowsVersion[] { };
            return filterEntryForOSIncompatibility(entryList);
        }
        #endregion

        #region Explorer
        #region Shortcut
        /// <summary>
        /// Shortcut group: the prefix entry first, then the arrow entry. Both set MustRestart to
        /// true and both use four-byte binary values instead of DWORDs.
        /// </summary>
        internal List<object> getExplorerEntries_Shortcut()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getRemoveShortcutPrefixEntry());
            entryList.Add(getRemoveShortcutArrowEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry on the machine-wide binary value named "29" under the Explorer key. The
        /// choice list holds the all-zero array first and the other array second, which is the
        /// reverse of the prefix entry below.
        /// </summary>
        public AdjustmentSimpleEntry getRemoveShortcutArrowEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShortcutArrow");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            // New arrays are created on each call, so entries never share a byte array instance.
            byte[] notActivatedValue = new byte[] { 0, 0, 0, 0 };
            byte[] activatedValue = new byte[] { 30, 0, 0, 0 };
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { };

            // A registry item is assigned only when the running version is Version8. On any other
            // version, RegistryItem keeps whatever AdjustmentSimpleEntry's constructor leaves
            // there, and the entry still passes the filter because its InCompatibility array is
            // empty.
            if (WindowsVersionHelper.Version == WindowsVersion.Version8)
            {
                simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.Binary, @"Software\Microsoft\Windows\CurrentVersion\Explorer", "29", new List<object> { notActivatedValue, activatedValue }, log);
            }
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user binary value "link" under the Explorer key. The choice
        /// list puts the non-zero array first and the all-zero array second, the reverse order of
        /// the arrow entry, so the two checkboxes map their states to opposite positions.
        /// </summary>
        public AdjustmentSimpleEntry getRemoveShortcutPrefixEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.MustRestart = true;
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShortcutToPrefix");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            byte[] notActivatedValue = new byte[] { 0, 0, 0, 0 };
            byte[] activatedValue = new byte[] { 30, 0, 0, 0 };
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.Binary, @"Software\Microsoft\Windows\CurrentVersion\Explorer", "link", new List<object> { activatedValue, notActivatedValue }, log);
            return simpleEntry;
        }
        #endregion

        #region Contextmenu
        /// <summary>
        /// Context-menu group of five entries. The first is an AdjustmentMultiEntry, which the
        /// filter recognises by its own exact-type branch, so it is kept on every version like the
        /// simple entries.
        /// </summary>
        internal List<object> getExplorerEntries_ContextMenu()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getShowDecryptEntry());
            entryList.Add(getShowCopyEntry());
            entryList.Add(getShowSendToEntry());
            entryList.Add(getShowNewEntry());
            entryList.Add(getAdvertisementEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry writing a string under the machine-wide directory background "New"
        /// context-menu handler key. The value name is passed as null, and the choices are "0" and
        /// a braced class-identifier string.
        /// </summary>
        public AdjustmentSimpleEntry getShowNewEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShowNew");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Classes\Directory\Background\shellex\ContextMenuHandlers\New", null, new List<object> { "0", "{D969A300-E7FF-11D0-A93B-00A0C90F2719}" }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Same pattern under HKEY_CLASSES_ROOT for the SendTo handler of all file-system objects:
        /// a null value name, with "0" or a class-identifier string as the two choices.
        /// </summary>
        public AdjustmentSimpleEntry getShowSendToEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShowSend");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.ClassesRoot, RegistryValueKind.String, @"AllFilesystemObjects\shellex\ContextMenuHandlers\SendTo", null, new List<object> { "0", "{7BA4C740-9E81-11CF-99D3-00AA004AE837}" }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Same pattern as the SendTo entry, for the CopyTo handler key under HKEY_CLASSES_ROOT,
        /// with its own class-identifier string as the second choice.
        /// </summary>
        public AdjustmentSimpleEntry getShowCopyEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShowCopy");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.ClassesRoot, RegistryValueKind.String, @"AllFilesystemObjects\shellex\ContextMenuHandlers\CopyTo", null, new List<object> { "0", "{C2FBB630-2971-11d1-A18C-00C04FD75D13}" }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Multi entry that drives the DWORD EncryptionContextMenu in both the machine and the user
        /// Explorer\Advanced keys, each with choices 0 and 1. The casts assume that
        /// AdjustmentMultiEntry already holds a MultiRegistryItem in RegistryItem. A null there
        /// raises NullReferenceException on .Entries, and a different type raises
        /// InvalidCastException.
        /// </summary>
        public AdjustmentMultiEntry getShowDecryptEntry()
        {
            AdjustmentMultiEntry multiEntry = new AdjustmentMultiEntry();
            multiEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShowEncryptDecrypt");
            multiEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            multiEntry.InCompatibility = new WindowsVersion[] { };
            multiEntry.MustRestart = false;
            SimpleRegistryItem simpleRegistryItem1 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "EncryptionContextMenu", new List<object> { 0, 1 }, log);
            SimpleRegistryItem simpleRegistryItem2 = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "EncryptionContextMenu", new List<object> { 0, 1 }, log);
            ((MultiRegistryItem)multiEntry.RegistryItem).Entries.Add(simpleRegistryItem1);
            ((MultiRegistryItem)multiEntry.RegistryItem).Entries.Add(simpleRegistryItem2);
            return multiEntry;
        }
        #endregion

        #region FileFolder
        /// <summary>
        /// File and folder group with nine entries in display order. Only the sorting entry has a
        /// non-empty InCompatibility array, so it is the only one whose presence depends on the
        /// running version.
        /// </summary>
        internal List<object> getExplorerEntries_FileFolder()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getFolderProcessEntry());
            entryList.Add(getShowDecryptedElementsEntry());
            entryList.Add(getWebsearchEntry());
            entryList.Add(getHiddenFileExtensionEntry());
            entryList.Add(getHiddenSystemfilesEntry());
            entryList.Add(getSelectionRectangleEntry());
            entryList.Add(getHiddenFilesEntry());
            entryList.Add(getFolderSortEntry());
            entryList.Add(getFilesWithoutExtensionEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// ComboBox entry under the HKEY_CLASSES_ROOT key ".\shell\open\command", with an empty
        /// value name. The two choices are "0" and the command line "notepad.exe %1", where %1 is
        /// the placeholder for the opened file.
        /// </summary>
        public AdjustmentSimpleEntry getFilesWithoutExtensionEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.BehaviourWithoutExtension");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.ComboBox;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.ClassesRoot, RegistryValueKind.String, @".\shell\open\command", "", new List<object> { "0", "notepad.exe %1" }, log);
            return simpleEntry;
        }

        /// <summary>
        /// ComboBox entry for the machine-wide policy DWORD NoStrCmpLogical, with choices 0 and 1.
        /// Because InCompatibility lists Version7 and Version6, the filter drops this entry when
        /// WindowsVersionHelper.Version is either of those, and the group then has eight entries.
        /// </summary>
        public AdjustmentSimpleEntry getFolderSortEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.SortingFiles");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.ComboBox;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { WindowsVersion.Version7, WindowsVersion.Version6 };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoStrCmpLogical", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD SeparateProcess under Explorer\Advanced, with
        /// choices 0 and 1 and no restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getFolderProcessEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.FolderAsProcess");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "SeparateProcess", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD ShowCompColor, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getShowDecryptedElementsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.FontForDecrypted");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ShowCompColor", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the machine-wide policy DWORD NoInternetOpenWith, with choices 0 and
        /// 1. Writing under HKEY_LOCAL_MACHINE normally needs administrator rights.
        /// </summary>
        public AdjustmentSimpleEntry getWebsearchEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.DisableWebsearch");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoInternetOpenWith", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// The choices for HideFileExt are listed as 1 then 0, the reverse of most entries here.
        /// Whichever position SimpleRegistryItem ties to the checked state therefore writes the
        /// opposite number, which matches a value that hides extensions while a checkbox that shows
        /// them.
        /// </summary>
        public AdjustmentSimpleEntry getHiddenFileExtensionEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.ShowFileExtensions");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "HideFileExt", new List<object> { 1, 0 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD ShowSuperHidden, with choices 0 and 1 in the
        /// usual order.
        /// </summary>
        public AdjustmentSimpleEntry getHiddenSystemfilesEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.ShowHiddenSystemfiles");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ShowSuperHidden", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD ListviewAlphaSelect, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getSelectionRectangleEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.ShowRectangle");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ListviewAlphaSelect", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// The choices for Hidden are 2 then 1 rather than 0 and 1, so neither state of this
        /// checkbox writes 0. The order and the values must be kept together if either one is
        /// changed.
        /// </summary>
        public AdjustmentSimpleEntry getHiddenFilesEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.FileFolder.ShowHiddenFiles");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;

            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Hidden", new List<object> { 2, 1 }, log);
            return simpleEntry;
        }
        #endregion

        #region Startmenu
        /// <summary>
        /// Builds all eleven start-menu entries inline instead of through separate getters. The
        /// first uses RegistryMaskItem(15), and the other ten are per-user Start_* DWORDs under
        /// Explorer\Advanced with choices 0 and 1. None of them assigns MustRestart.
        /// </summary>
        internal List<object> getExplorerEntries_Startmenu()
        {
            List<object> entryList = new List<object>();
            AdjustmentSimpleEntry dragdropEntry = new AdjustmentSimpleEntry();
            dragdropEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.DisableDragDrop");
            dragdropEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            dragdropEntry.RegistryItem = new RegistryMaskItem(15);
            dragdropEntry.InCompatibility = new WindowsVersion[] { };
            entryList.Add(dragdropEntry);

            AdjustmentSimpleEntry bigicons = new AdjustmentSimpleEntry();
            bigicons.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.BigIcons");
            bigicons.InteractionBehaviour = InteractionBehaviour.Checkmark;
            bigicons.InCompatibility = new WindowsVersion[] { };
            bigicons.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_LargeMFUIcons", new List<object> { 0, 1 }, log);
            entryList.Add(bigicons);

            AdjustmentSimpleEntry commandEntry = new AdjustmentSimpleEntry();
            commandEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowRunCommand");
            commandEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            commandEntry.InCompatibility = new WindowsVersion[] { };
            commandEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowRun", new List<object> { 0, 1 }, log);
            entryList.Add(commandEntry);

            AdjustmentSimpleEntry computerEntry = new AdjustmentSimpleEntry();
            computerEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowMyComputer");
            computerEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            computerEntry.InCompatibility = new WindowsVersion[] { };
            computerEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowMyComputer", new List<object> { 0, 1 }, log);
            entryList.Add(computerEntry);

            AdjustmentSimpleEntry documentsEntry = new AdjustmentSimpleEntry();
            documentsEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowMyDocuments");
            documentsEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            documentsEntry.InCompatibility = new WindowsVersion[] { };
            documentsEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowMyDocs", new List<object> { 0, 1 }, log);
            entryList.Add(documentsEntry);

            AdjustmentSimpleEntry downloadEntry = new AdjustmentSimpleEntry();
            downloadEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowDownloads");
            downloadEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            downloadEntry.InCompatibility = new WindowsVersion[] { };
            // The Add call for downloadEntry sits at the end of this same line, so editing or
            // removing the line also affects whether the entry is listed.
            downloadEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowDownloads", new List<object> { 0, 1 }, log); entryList.Add(downloadEntry);

            AdjustmentSimpleEntry picturesEntry = new AdjustmentSimpleEntry();
            picturesEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowMyPictures");
            picturesEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            picturesEntry.InCompatibility = new WindowsVersion[] { };
            picturesEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowMyPics", new List<object> { 0, 1 }, log);
            entryList.Add(picturesEntry);

            AdjustmentSimpleEntry videosEntry = new AdjustmentSimpleEntry();
            videosEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowMyVideos");
            videosEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            videosEntry.InCompatibility = new WindowsVersion[] { };
            videosEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowVideos", new List<object> { 0, 1 }, log);
            entryList.Add(videosEntry);

            AdjustmentSimpleEntry gamesEntry = new AdjustmentSimpleEntry();
            gamesEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowMyGames");
            gamesEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            gamesEntry.InCompatibility = new WindowsVersion[] { };
            gamesEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowMyGames", new List<object> { 0, 1 }, log);
            entryList.Add(gamesEntry);

            AdjustmentSimpleEntry networkEntry = new AdjustmentSimpleEntry();
            networkEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowNetworkfolder");
            networkEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            networkEntry.InCompatibility = new WindowsVersion[] { };
            networkEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowNetPlaces", new List<object> { 0, 1 }, log);
            entryList.Add(networkEntry);
            AdjustmentSimpleEntry homegroupEntry = new AdjustmentSimpleEntry();
            homegroupEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Startmenu.ShowHomegroup");
            homegroupEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            homegroupEntry.InCompatibility = new WindowsVersion[] { };
            homegroupEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowHomegroup", new List<object> { 0, 1 }, log);
            entryList.Add(homegroupEntry);
            return filterEntryForOSIncompatibility(entryList);
        }
        #endregion

        #region Last used
        internal List<object> getExplorerEntries_Lastused()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getSaveLastDocumentsEntry());
            entryList.Add(getShowLastDocumentsEntry());
            entryList.Add(getSaveLastDocumentsEntry());
            entryList.Add(getDeleteUsedDocsEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD Start_TrackProgs, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getActivateOftenUsedAppsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.FrequentlyUsedPrograms");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_TrackProgs", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// ClickButton entry with no RegistryItem, MustRestart or choice list assigned here, so
        /// whatever the button does is handled outside this class. Its empty InCompatibility array
        /// still lets it through the filter.
        /// </summary>
        public AdjustmentSimpleEntry getDeleteUsedDocsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.DeleteLastDocuments");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.ClickButton;
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD Start_ShowRecentDocs, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getShowLastDocumentsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.ShowLastDocumentsStartmenu");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_ShowRecentDocs", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD Start_TrackDocs, with choices 0 and 1 and no
        /// restart flagged.
        /// </summary>
        public AdjustmentSimpleEntry getSaveLastDocumentsEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.SaveLastDocuments");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_TrackDocs", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
        #endregion
        #endregion

        #region Network
        #region General
        /// <summary>
        /// Network group: visibility, administrative shares and time sync. All three write to
        /// machine-wide service parameter keys.
        /// </summary>
        internal List<object> getNetworkEntries_General()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getNetworkVisibilityEntry());
            entryList.Add(getAdminFileSharingEntry());
            entryList.Add(getTimeSyncEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry for the DWORD Hidden under the LanmanServer service parameters.
        /// MustRestart is true, so the caller is told that the change needs a restart to take
        /// effect.
        /// </summary>
        public AdjustmentSimpleEntry getNetworkVisibilityEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Network.NetworkVisibility");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\services\LanmanServer\Parameters", "Hidden", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for AutoShareWks under the same LanmanServer parameters key as the
        /// visibility entry, also flagged to require a restart.
        /// </summary>
        public AdjustmentSimpleEntry getAdminFileSharingEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Network.FileSharing");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            // The value kind is DWord, and the list holds the integers 0 and 1.
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\services\LanmanServer\Parameters", "AutoShareWks", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry whose two choices are the strings "NTP" and "NoSync", written to the
        /// W32Time Type value. Unlike the DWORD entries, the choices are text, matching
        /// RegistryValueKind.String.
        /// </summary>
        public AdjustmentSimpleEntry getTimeSyncEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Network.TimeSync");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SYSTEM\CurrentControlSet\services\W32Time\Parameters", "Type", new List<object> { "NTP", "NoSync" }, log);
            return simpleEntry;
        }
        #endregion
        #endregion

        #region Systemstart
        /// <summary>
        /// System-start group that mixes all three entry kinds: simple, combined and multi. The
        /// filter has an exact-type branch for each of them, so all four entries survive on every
        /// version.
        /// </summary>
        internal List<object> getSystemstartEntries_General()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getDetailedSystemStartEntry());
            entryList.Add(getAutloginEntry());
            entryList.Add(getStartMessageEntry());
            entryList.Add(getTimelimitEntry());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// Checkmark entry for the machine-wide policy DWORD verbosestatus, with choices 0 and 1,
        /// flagged to require a restart.
        /// </summary>
        public AdjustmentSimpleEntry getDetailedSystemStartEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.DetailedStart");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "verbosestatus", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Textfield entry that writes the DWORD AutoChkTimeout under both CurrentControlSet and
        /// ControlSet001, so one edit covers both control sets. Each item gets an empty choice list
        /// because the value comes from free input. The items are added through addEntry, which
        /// assumes RegistryItem already holds a MultiRegistryItem.
        /// </summary>
        public AdjustmentMultiEntry getTimelimitEntry()
        {
            AdjustmentMultiEntry multiEntry = new AdjustmentMultiEntry();
            multiEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.TimeLimit");
            multiEntry.InteractionBehaviour = InteractionBehaviour.Textfield;
            multiEntry.MustRestart = true;
            multiEntry.InCompatibility = new WindowsVersion[] { };
            SimpleRegistryItem simpleRegistryItem1 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\Control\Session Manager", "AutoChkTimeout", new List<object>()
                {
                }, log);
            SimpleRegistryItem simpleRegistryItem2 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SYSTEM\ControlSet001\Control\Session Manager", "AutoChkTimeout", new List<object>()
                {
                }, log);
            ((MultiRegistryItem)multiEntry.RegistryItem).addEntry(simpleRegistryItem1);
            ((MultiRegistryItem)multiEntry.RegistryItem).addEntry(simpleRegistryItem2);
            return multiEntry;
        }

        /// <summary>
        /// Combined entry whose CombinedRegistryItem maps key 0 to the legalnoticecaption string
        /// and key 1 to the legalnoticetext string, both with empty choice lists. The two-argument
        /// Add calls assume that Items already exists on a fresh AdjustmentCombinedEntry.
        /// </summary>
        public AdjustmentCombinedEntry getStartMessageEntry()
        {
            AdjustmentCombinedEntry combinedEntry = new AdjustmentCombinedEntry();
            combinedEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.StartMessage");
            combinedEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            combinedEntry.MustRestart = true;
            combinedEntry.InCompatibility = new WindowsVersion[] { };
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(0, new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "legalnoticecaption", new List<object>() { }, log));
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(1, new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "legalnoticetext", new List<object>() { }, log));
            return combinedEntry;
        }

        /// <summary>
        /// Combined entry over four Winlogon string values, keyed 0 to 3: AutoAdminLogon,
        /// DefaultUserName, DefaultPassword and DefaultDomainName. Only AutoAdminLogon has choices
        /// (0 and 1). This getter assigns neither InteractionBehaviour nor MustRestart, so both
        /// keep their initial values.
        /// </summary>
        public AdjustmentCombinedEntry getAutloginEntry()
        {
            AdjustmentCombinedEntry combinedEntry = new AdjustmentCombinedEntry();
            combinedEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.AutoLogin");
            combinedEntry.InCompatibility = new WindowsVersion[] { };
            SimpleRegistryItem item1 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "AutoAdminLogon", new List<object>() { 0, 1 }, log);
            SimpleRegistryItem item2 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "DefaultUserName", new List<object> { }, log);
            SimpleRegistryItem item3 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "DefaultPassword", new List<object>() { }, log);
            SimpleRegistryItem item4 = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.String, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "DefaultDomainName", new List<object>() { }, log);
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(0, item1);
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(1, item2);
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(2, item3);
            ((CombinedRegistryItem)combinedEntry.RegistryItem).Items.Add(3, item4);
            return combinedEntry;
        }

        /// <summary>
        /// Checkmark entry on the per-user string value InitialKeyboardIndicators under Control
        /// Panel\Keyboard, with the two choices 0 and 2 instead of 0 and 1.
        /// </summary>
        internal AdjustmentSimpleEntry getNumlockAtAutostartEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.Numlock");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.String, @"Control Panel\Keyboard", "InitialKeyboardIndicators", new List<object> { 0, 2 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the machine-wide DWORD HiberbootEnabled under Session Manager\Power,
        /// with choices 0 and 1. MustRestart is not assigned.
        /// </summary>
        internal AdjustmentSimpleEntry getFastBootEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart.FastBoot");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"System\CurrentControlSet\Control\Session Manager\Power", "HiberbootEnabled", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
        #endregion

        #region Operating system
        /// <summary>
        /// Operating-system group that adds seven entries in display order through their getters
        /// and then applies the shared filter. Only the default-shutdown entry carries version
        /// exclusions.
        /// </summary>
        internal List<object> getOperatingSystemEntries_General()
        {
            List<object> entryList = new List<object>();
            entryList.Add(getShowMenubarEntry());
            entryList.Add(getPagefileOptimizationEntry());
            entryList.Add(getLefthandedMouseEntry());
            entryList.Add(getDisableCortanaEntry());
            AdjustmentSimpleEntry notificationEntry = new AdjustmentSimpleEntry();
            notificationEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.TurnOffNotifications");
            notificationEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            notificationEntry.InCompatibility = new WindowsVersion[] { };
            entryList.Add(getEnableUACasAdminEntry());
            entryList.Add(getDefaultShutdownEntry());
            entryList.Add(getCortanaVisualisation());
            return filterEntryForOSIncompatibility(entryList);
        }

        /// <summary>
        /// ComboBox entry for the per-user DWORD Start_PowerButtonAction, with five choices: 0, 2,
        /// 4, 16 and 64. InCompatibility lists Version6 and Version7, so on those versions the
        /// filter removes it and the group returns one entry fewer.
        /// </summary>
        public AdjustmentSimpleEntry getDefaultShutdownEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.DefaultShutdown");

            simpleEntry.InteractionBehaviour = InteractionBehaviour.ComboBox;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { WindowsVersion.Version6, WindowsVersion.Version7 };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_PowerButtonAction", new List<object> { 0, 2, 4, 16, 64 }, log);

            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user policy DWORD AllowCortana, with choices listed as 1
        /// then 0 and flagged to require a restart. The reversed order lets a checkbox that
        /// disables the feature write the value that turns the policy off.
        /// </summary>
        public AdjustmentSimpleEntry getDisableCortanaEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.DisableCortana");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Policies\Microsoft\Windows\Windows Search", "AllowCortana", new List<object> { 1, 0 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user string value SwapMouseButtons under Control
        /// Panel\Mouse, with the integer choices 0 and 1 and no MustRestart assignment.
        /// </summary>
        public AdjustmentSimpleEntry getLefthandedMouseEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.LeftRightMouse");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.String, "Control Panel\\Mouse", "SwapMouseButtons", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the machine-wide DWORD ClearPageFileAtShutdown under Memory
        /// Management, with choices 0 and 1. MustRestart is left unassigned here.
        /// </summary>
        public AdjustmentSimpleEntry getPagefileOptimizationEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.OptimizePagefile");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management", "ClearPageFileAtShutdown", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Checkmark entry for the per-user DWORD AlwaysShowMenus under Explorer\Advanced, with
        /// choices 0 and 1 and no MustRestart assignment.
        /// </summary>
        public AdjustmentSimpleEntry getShowMenubarEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.ShowMenuEntry");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "AlwaysShowMenus", new List<object> { 0, 1 }, log);

            return simpleEntry;
        }
        #endregion
    }
}
