using AbLog.Interfaces;
using AdjustmentsManager.logic;
using AdjustmentsManager.Model.Entries;

namespace AdjustmentsManager
{
    /// <summary>
    /// The program's access to the tweak catalogue: each getter builds the entry fresh, reading the
    /// registry, with its text from the program's resources.
    /// </summary>
    public class AdjustmentsController
    {
        private readonly EntryAllocationService entries;

        public AdjustmentsController(IAbLog log)
        {
            entries = new EntryAllocationService(log);
        }

        public AdjustmentSimpleEntry getExplorerEntry_Advertisment() => entries.getAdvertisementEntry();
        public AdjustmentSimpleEntry getExplorerEntry_RemoveShortcutArrowEntry() => entries.getRemoveShortcutArrowEntry();
        public AdjustmentSimpleEntry getExplorerEntry_RemoveShortcutPrefixEntry() => entries.getRemoveShortcutPrefixEntry();
        public AdjustmentSimpleEntry getExplorerEntry_ShowCopyEntry() => entries.getShowCopyEntry();
        public AdjustmentMultiEntry getExplorerEntry_ShowDecryptEntry() => entries.getShowDecryptEntry();
        public AdjustmentSimpleEntry getExplorerEntry_ShowNewEntry() => entries.getShowNewEntry();
        public AdjustmentSimpleEntry getExplorerEntry_ShowSendToEntry() => entries.getShowSendToEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getActivateOftenUsedAppsEntry() => entries.getActivateOftenUsedAppsEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getDeleteUsedDocsEntry() => entries.getDeleteUsedDocsEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getFolderProcessEntry() => entries.getFolderProcessEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getFolderSortEntry() => entries.getFolderSortEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getHiddenFileExtensionEntry() => entries.getHiddenFileExtensionEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getHiddenFilesEntry() => entries.getHiddenFilesEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getHiddenSystemfilesEntry() => entries.getHiddenSystemfilesEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getSaveLastDocumentsEntry() => entries.getSaveLastDocumentsEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getSelectionRectangleEntry() => entries.getSelectionRectangleEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getShowDecryptedElementsEntry() => entries.getShowDecryptedElementsEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getShowLastDocumentsEntry() => entries.getShowLastDocumentsEntry();
        public AdjustmentSimpleEntry getFileFolderEntry_getWebsearchEntry() => entries.getWebsearchEntry();
        public AdjustmentSimpleEntry getNetwork_getAdminFileSharingEntry() => entries.getAdminFileSharingEntry();
        public AdjustmentSimpleEntry getNetwork_getNetworkVisibilityEntry() => entries.getNetworkVisibilityEntry();
        public AdjustmentSimpleEntry getNetwork_getTimeSyncEntry() => entries.getTimeSyncEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getCortanaVisualisation() => entries.getCortanaVisualisation();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getDeactivateCortanaEntry() => entries.getDisableCortanaEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getDeactivateUACasAdminEntry() => entries.getEnableUACasAdminEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getDefaultShutdownEntry() => entries.getDefaultShutdownEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getLefthandedMouseEntry() => entries.getLefthandedMouseEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getLockScreenEntry() => entries.getLockScreenEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getOptimizePagefileEntry() => entries.getPagefileOptimizationEntry();
        public AdjustmentSimpleEntry getOperatingSystemEntry_getShowAlwaysMenubarEntry() => entries.getShowMenubarEntry();
        public AdjustmentSimpleEntry getSystemStart_getFastbootEntry() => entries.getFastBootEntry();
        public AdjustmentCombinedEntry getSystemstart_getAutologinEntry() => entries.getAutloginEntry();
        public AdjustmentSimpleEntry getSystemstart_getDetailedSystemstart() => entries.getDetailedSystemStartEntry();
        public AdjustmentSimpleEntry getSystemstart_getNumlockAtAutostartEntry() => entries.getNumlockAtAutostartEntry();
        public AdjustmentMultiEntry getSystemstart_getTimelimitEntry() => entries.getTimelimitEntry();
        public AdjustmentCombinedEntry getSystemstart_getStartMessageEntry() => entries.getStartMessageEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_DesktopQuickInfoEntry() => entries.getDesktopQuickInfoEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_FadingNotificationBalloonEntry() => entries.getFadingNotificationBalloonEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_GroupTaskbarElementsEntry() => entries.getGroupTaskbarElementsEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_IgnoreRecycleBinEntry() => entries.getIgnoreRecycleBinEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_LockTaskbarEntry() => entries.getLockTaskbarEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_NotificationBalloonEntry() => entries.getNotificationBalloonEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_QuickInfoAnimationEntry() => entries.getQuickInfoAnimationEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_ShowWindowsVersionEntry() => entries.getShowWinVersionEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_SmallTaskbarIconsEntry() => entries.getSmallTaskbarIconsEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_ThumbnailEntry() => entries.getThumbnailEntry();
        public AdjustmentSimpleEntry getVisualisationEntry_TitlebarQuickInfoEntry() => entries.getTitlebarQuickInfoEntry();
    }
}
