using AbCommons.Helper;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Model.Enum;
using AdjustmentsManager.Models.ActionItems;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;

namespace AdjustmentsManager.logic
{
    /// <summary>
    /// Further entries that the lists in EntryAllocationService name, built like the others.
    /// </summary>
    internal partial class EntryAllocationService
    {
        public AdjustmentSimpleEntry getNotificationBalloonEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation.NotificationBalloon");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "EnableBalloonTips", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Notifications of sync providers (advertising) in the Explorer window, from Windows 10 on.
        /// </summary>
        public AdjustmentSimpleEntry getAdvertisementEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer.Advertisement");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { WindowsVersion.Version6, WindowsVersion.Version7, WindowsVersion.Version8, WindowsVersion.Win8_1 };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ShowSyncProviderNotifications", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Activated: the user account control asks administrators for consent (5); deactivated:
        /// it elevates them without asking (0).
        /// </summary>
        public AdjustmentSimpleEntry getEnableUACasAdminEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.EnableUACasAdmin");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "ConsentPromptBehaviorAdmin", new List<object> { 0, 5 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// How the taskbar shows the search: hidden (0), as an icon (1) or as a search box (2).
        /// </summary>
        public AdjustmentSimpleEntry getCortanaVisualisation()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.CortanaVisualisation");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.ComboBox;
            simpleEntry.MustRestart = false;
            simpleEntry.InCompatibility = new WindowsVersion[] { WindowsVersion.Version6, WindowsVersion.Version7, WindowsVersion.Version8, WindowsVersion.Win8_1 };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, @"Software\Microsoft\Windows\CurrentVersion\Search", "SearchboxTaskbarMode", new List<object> { 0, 1, 2 }, log);
            return simpleEntry;
        }

        /// <summary>
        /// Activated: Windows starts without the lock screen (Windows 8 and later).
        /// </summary>
        public AdjustmentSimpleEntry getLockScreenEntry()
        {
            AdjustmentSimpleEntry simpleEntry = new AdjustmentSimpleEntry();
            simpleEntry.Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem.DisableLockScreen");
            simpleEntry.InteractionBehaviour = InteractionBehaviour.Checkmark;
            simpleEntry.MustRestart = true;
            simpleEntry.InCompatibility = new WindowsVersion[] { WindowsVersion.Version6, WindowsVersion.Version7 };
            simpleEntry.RegistryItem = new SimpleRegistryItem(RegistryHive.LocalMachine, RegistryValueKind.DWord, @"SOFTWARE\Policies\Microsoft\Windows\Personalization", "NoLockScreen", new List<object> { 0, 1 }, log);
            return simpleEntry;
        }
    }
}
