/*
 * Represents a group folder entry in the sidebar, bound to its subkey under the current user's
 * group folder path; SidebarService only builds it for the Libraries ID. Construction follows the
 * same pattern as the other entries: a writable open or create, and on a security or access error
 * a logged fallback to a read-only key with IsWritable false. Whether the item is shown is decided
 * by the pinned value that SidebarService reads and writes on RegKey.
 */
using AbLog.Interfaces;
using ExplorerNavigationEditor.Helper;
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;
using Microsoft.Win32;
using System;

namespace ExplorerNavigationEditor.Model.Entries
{
    public class GroupFolderEntry : IExplorerEntry
    {
        public ExplorerCategory Category { get; set; }

        public ExplorerItemType EntryType { get; set; }

        public bool IsWritable { get; set; }

        public string Name { get; set; }

        public string RegistryID { get; set; }

        public RegistryKey RegKey { get; set; }

        public GroupFolderEntry(string registryId, IAbLog log)
        {
            IdAllocationHelper helper = new IdAllocationHelper();

            this.Category = ExplorerCategory.GroupFolder;
            this.RegistryID = registryId;

            try
            {
                this.RegKey = Registry.CurrentUser.OpenSubKey(RegistryPath.LIBRARY_GROUPFOLDER + registryId, true);
                if (this.RegKey == null)
                    this.RegKey = Registry.CurrentUser.CreateSubKey(RegistryPath.LIBRARY_GROUPFOLDER + registryId);
                // RemoveEntry writes the pinned flag through RegKey, which succeeds only when this
                // writable path was taken.
                this.IsWritable = true;
            }
            catch (System.Security.SecurityException ex)
            {
                log.Error(ex.Message);
                this.GetAlternativeKey(registryId);
                this.IsWritable = false;
            }
            catch (UnauthorizedAccessException x)
            {
                log.Error(RegistryPath.LIBRARY_GROUPFOLDER + " - " + registryId + ": " + x.Message);
                this.GetAlternativeKey(registryId);
                this.IsWritable = false;
            }

            this.Name = helper.GetName(registryId);
            this.EntryType = helper.GetItemType(registryId);

            if (String.IsNullOrWhiteSpace(Name))
                this.Name = "Folder not found";
        }

        /// <summary>
        /// Read-only fallback: it opens the key without write access and creates it if absent; an
        /// exception from CreateSubKey here propagates out of the constructor.
        /// </summary>
        private RegistryKey GetAlternativeKey(string regId)
        {
            this.RegKey = Registry.CurrentUser.OpenSubKey(RegistryPath.LIBRARY_GROUPFOLDER + regId);

            if (this.RegKey == null)
                this.RegKey = Registry.CurrentUser.CreateSubKey(RegistryPath.LIBRARY_GROUPFOLDER + regId);

            return this.RegKey;
        }
    }
}
