/*
 * Represents a favorite folder already in the sidebar, bound to its subkey under the local machine
 * hive, which needs elevation to change. The constructor opens the key writable and creates it if
 * missing, so constructing the entry can itself add the subkey. If access is denied it logs, falls
 * back to GetAlternativeKey and marks the entry read-only. Name and EntryType come from
 * IdAllocationHelper, whatever the registry outcome.
 */
using AbLog.Interfaces;
using ExplorerNavigationEditor.Helper;
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;
using Microsoft.Win32;
using System;

namespace ExplorerNavigationEditor.Model.Entries
{
    public class FavoriteEntry : IExplorerEntry
    {
        public ExplorerCategory Category { get; set; }

        public ExplorerItemType EntryType { get; set; }

        public bool IsWritable { get; set; }

        public string Name { get; set; }

        public string RegistryID { get; set; }

        public RegistryKey RegKey { get; set; }

        public FavoriteEntry(string registryId, IAbLog log)
        {
            IdAllocationHelper helper = new IdAllocationHelper();

            this.Category = ExplorerCategory.Favourites;
            this.RegistryID = registryId;

            try
            {
                this.RegKey = Registry.LocalMachine.OpenSubKey(RegistryPath.FAVORITE_ENTRIES + registryId, true);
                if (this.RegKey == null)
                    this.RegKey = Registry.LocalMachine.CreateSubKey(RegistryPath.FAVORITE_ENTRIES + registryId);

                // IsWritable is set only after the open or create succeeded; if either call
                // throws, this line is skipped and control goes to a catch.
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
                log.Error(RegistryPath.FAVORITE_ENTRIES + " - " + registryId + ": " + x.Message);
                this.GetAlternativeKey(registryId);
                this.IsWritable = false;
            }

            // The name lookup does not depend on the registry outcome, so a read-only entry, or
            // one whose RegKey is null, still gets a name.
            this.Name = helper.GetName(registryId);
            this.EntryType = helper.GetItemType(registryId);

            if (String.IsNullOrWhiteSpace(Name))
                this.Name = "Folder not found";
        }

        /// <summary>
        /// Read-only fallback. Unlike the other entry types it swallows creation failures, so
        /// RegKey is null when the favorite's key does not exist and cannot be created.
        /// </summary>
        private RegistryKey GetAlternativeKey(string regId)
        {
            this.RegKey = Registry.LocalMachine.OpenSubKey(RegistryPath.FAVORITE_ENTRIES + regId);

            if (this.RegKey == null)
            {
                try
                {
                    this.RegKey = Registry.LocalMachine.CreateSubKey(RegistryPath.FAVORITE_ENTRIES + regId);
                }
                catch (System.Security.SecurityException)
                {
                    // Key cannot be created without elevation; RegKey stays null.
                }
                catch (UnauthorizedAccessException)
                {
                    // Key cannot be created without elevation; RegKey stays null.
                }
            }

            return this.RegKey;
        }
    }
}
