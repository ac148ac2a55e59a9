/*
 * Reads and edits the Windows registry to list, offer, add and remove Explorer sidebar items in
 * three categories. Favorites are subkeys under a local machine path: adding creates the subkey
 * and removing deletes it. Cloud providers and group folders live under the current user, and
 * their keys stay in place. They are shown or hidden by setting the DWORD value
 * System.IsPinnedToNameSpaceTree to 1 or 0, and count as current only when it is 1. Registry IDs
 * come from IdAllocationHelper by item type, and CreateEntry and RemoveEntry turn candidates and
 * entries into each other.
 */
using AbLog.Interfaces;
using ExplorerNavigationEditor.Helper;
using ExplorerNavigationEditor.Model.Candidates;
using ExplorerNavigationEditor.Model.Entries;
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ExplorerNavigationEditor
{
    public class SidebarService
    {
        private IAbLog log = null;
        /// <summary>
        /// Source of the registry IDs used to build candidates and to filter current entries.
        /// </summary>
        private IdAllocationHelper allocationHelper = null;

        public SidebarService(IAbLog log)
        {
            this.log = log;
            this.allocationHelper = new IdAllocationHelper();
        }

        /// <summary>
        /// Dispatches on category; any value other than the three handled ones yields null rather
        /// than an empty list, so callers must check for null.
        /// </summary>
        public List<IExplorerEntry> GetCurrentEntries(ExplorerCategory type)
        {
            switch(type)
            {
                case ExplorerCategory.Favourites:
                    return GetCurrentFavorites();
                case ExplorerCategory.CloudProvider:
                    return GetCurrentCloudProvider();
                case ExplorerCategory.GroupFolder:
                    return GetCurrentGroupFolders();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same dispatch for candidates, and an unhandled category also yields null. The favorite
        /// and group folder lists are fixed, while the cloud list depends on which provider keys
        /// exist.
        /// </summary>
        public List<IExplorerCandidate> GetCandidates(ExplorerCategory type)
        {
            switch (type)
            {
                case ExplorerCategory.Favourites:
                    return GetFavoriteCandidates();
                case ExplorerCategory.CloudProvider:
                    return GetCloudProviderCandidates();
                case ExplorerCategory.GroupFolder:
                    return GetGroupFolderCandidates();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each subkey whose name starts with { and ends with } becomes a FavoriteEntry. There is
        /// no try block here, so an exception from opening or enumerating propagates to the caller
        /// instead of becoming null as in the cloud and group readers.
        /// </summary>
        private List<IExplorerEntry> GetCurrentFavorites()
        {
            List<IExplorerEntry> currents = new List<IExplorerEntry>();

            RegistryKey main = Registry.LocalMachine.OpenSubKey(RegistryPath.FAVORITE_ENTRIES);
            string[] subKeys = main.GetSubKeyNames();

            foreach (var id in subKeys)
            {
                // For example, a subkey named {X} is kept, while a name without both braces is
                // ignored.
                if (id.StartsWith("{") && id.EndsWith("}"))
                {
                    // Each FavoriteEntry reopens its own key writable under the local machine
                    // hive, so this loop may log an access error for each entry when write access
                    // is denied.
                    currents.Add(new FavoriteEntry(id, log));
                }
            }

            return currents;
        }

        /// <summary>
        /// Returns seven candidates in a fixed order, with no filtering against current entries.
        /// Names come from WPF application resources, so this needs a running Application and
        /// throws if a resource key is missing.
        /// </summary>
        private List<IExplorerCandidate> GetFavoriteCandidates()
        {
            return new List<IExplorerCandidate>() {
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Images"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Images),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Images
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Desktop"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Desktop),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Desktop
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Documents"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Documents),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Documents
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Downloads"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Downloads),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Downloads
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Music"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Music),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Music
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Videos"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Videos),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.Videos
                },
                new FavoriteCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.DrawingObjects"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.DrawObjects),
                    Category = ExplorerCategory.Favourites,
                    EntryType = ExplorerItemType.DrawObjects
                }
            };
        }

        /// <summary>
        /// Returns null if anything throws, an empty list if the parent key is missing, and
        /// otherwise the pinned OneDrive and DropBox entries.
        /// </summary>
        private List<IExplorerEntry> GetCurrentCloudProvider()
        {
            try
            {
                List<IExplorerEntry> currents = new List<IExplorerEntry>();

                RegistryKey main = Registry.CurrentUser.OpenSubKey(RegistryPath.CLOUDPROVIDER_ENTRIES);
                if (main != null)
                {
                    // Only the OneDrive and DropBox IDs are matched here, in any case; Creative
                    // Cloud, although offered as a candidate, is never reported as current.
                    foreach (var key in (from a in main.GetSubKeyNames()
                                         where
                                             a.Equals(this.allocationHelper.GetID(ExplorerItemType.OneDrive), StringComparison.OrdinalIgnoreCase) ||
                                             a.Equals(this.allocationHelper.GetID(ExplorerItemType.DropBox), StringComparison.OrdinalIgnoreCase)
                                         select a).ToList())
                    {
                        // Opened read-only just to read the flag; the CloudProviderEntry built
                        // below opens its own writable key.
                        RegistryKey subRegistry = main.OpenSubKey(key);

                        // The cast needs a DWORD value: a missing value or a value of another type
                        // throws, and the outer catch then turns the whole result into null
                        // instead of skipping this key. Only exactly 1 counts as pinned; 0 or any
                        // other number is left out.
                        if ((int)subRegistry.GetValue("System.IsPinnedToNameSpaceTree") == 1)
                        {
                            currents.Add(new CloudProviderEntry(key, log));
                        }
                    }
                }

                return currents;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds all three known providers, then keeps only those whose ID already exists as a
        /// subkey, in the order OneDrive, DropBox, Adobe Creative Cloud. A provider is returned
        /// whether or not it is pinned, so it can appear both here and in the current list. Any
        /// exception, including one from CheckForExistence, yields null.
        /// </summary>
        private List<IExplorerCandidate> GetCloudProviderCandidates()
        {
            try
            {
                List<IExplorerCandidate> candidates = new List<IExplorerCandidate>();

                CloudProviderCandidate oneDrive = new CloudProviderCandidate()
                {
                    Name = "OneDrive",
                    RegistryID = allocationHelper.GetID(ExplorerItemType.OneDrive),
                    Category = ExplorerCategory.CloudProvider,
                    EntryType = ExplorerItemType.OneDrive
                };

                CloudProviderCandidate dropBox = new CloudProviderCandidate()
                {
                    Name = "DropBox",
                    RegistryID = allocationHelper.GetID(ExplorerItemType.DropBox),
                    Category = ExplorerCategory.CloudProvider,
                    EntryType = ExplorerItemType.DropBox
                };

                CloudProviderCandidate creativeCloud = new CloudProviderCandidate()
                {
                    Name = "Adobe Creative Cloud",
                    RegistryID = allocationHelper.GetID(ExplorerItemType.CreativeCloud),
                    Category = ExplorerCategory.CloudProvider,
                    EntryType = ExplorerItemType.CreativeCloud
                };

                if (CheckForExistence(oneDrive))
                {
                    candidates.Add(oneDrive);
                }

                if (CheckForExistence(dropBox))
                {
                    candidates.Add(dropBox);
                }

                if (CheckForExistence(creativeCloud))
                {
                    candidates.Add(creativeCloud);
                }

                return candidates;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reopens and enumerates the cloud provider parent key on every call, so the three checks
        /// read it three times. The match ignores case, so an ID written in lowercase still matches
        /// its uppercase subkey. If the parent key is absent the call throws, and
        /// GetCloudProviderCandidates catches that.
        /// </summary>
        private bool CheckForExistence(IExplorerCandidate candidate)
        {
            string[] ids = Registry.CurrentUser.OpenSubKey(RegistryPath.CLOUDPROVIDER_ENTRIES).GetSubKeyNames();

            foreach (var subId in ids)
            {
                if (subId.Equals(candidate.RegistryID, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rules as the cloud reader, but only the Libraries ID is considered, so at most one
        /// entry comes back; any exception gives null.
        /// </summary>
        private List<IExplorerEntry> GetCurrentGroupFolders()
        {
            try
            {
                List<IExplorerEntry> currents = new List<IExplorerEntry>();

                RegistryKey main = Registry.CurrentUser.OpenSubKey(RegistryPath.LIBRARY_GROUPFOLDER);
                if (main != null)
                {
                    foreach (var key in (from a in main.GetSubKeyNames()
                                         where
                                             a.Equals(this.allocationHelper.GetID(ExplorerItemType.Libraries), StringComparison.OrdinalIgnoreCase)
                                         select a).ToList())
                    {
                        RegistryKey subRegistry = main.OpenSubKey(key);

                        // As with cloud providers, only a DWORD value of exactly 1 counts as
                        // pinned, and a missing value throws into the catch.
                        if ((int)subRegistry.GetValue("System.IsPinnedToNameSpaceTree") == 1)
                        {
                            currents.Add(new GroupFolderEntry(key, log));
                        }
                    }
                }

                return currents;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Always a single Libraries candidate, whether or not it exists or is pinned, with its
        /// name taken from application resources.
        /// </summary>
        private List<IExplorerCandidate> GetGroupFolderCandidates()
        {
            return new List<IExplorerCandidate>() {
                new GroupFolderCandidate()
                {
                    Name = (string)Application.Current.FindResource("ExplorerEditor.Category.Library"),
                    RegistryID = allocationHelper.GetID(ExplorerItemType.Libraries),
                    Category = ExplorerCategory.GroupFolder,
                    EntryType = ExplorerItemType.Libraries
                }
            };
        }

        /// <summary>
        /// Turns a candidate into an entry and puts it in the sidebar, returning the new entry on
        /// success and null otherwise. Dispatch uses the exact runtime type, so a subclass of a
        /// candidate class matches no branch and gets null. Favorites get a subkey created; cloud
        /// providers and group folders only have an existing pinned value set to 1.
        /// </summary>
        public IExplorerEntry CreateEntry(IExplorerCandidate entry)
        {
            if (entry.GetType() == typeof(FavoriteCandidate))
            {
                // When it has write access, the FavoriteEntry constructor already opens or creates
                // the subkey; the CreateSubKey below then just opens that existing key.
                IExplorerEntry expanderEntry = new FavoriteEntry(allocationHelper.GetID(entry.EntryType), log);
                // These three lines always leave hive as LocalMachine, which makes GetParent open
                // the parent under the local machine hive.
                RegistryHive hive = RegistryHive.Users;

                if (hive != RegistryHive.LocalMachine)
                    hive = RegistryHive.LocalMachine;

                RegistryKey parent = this.GetParent(expanderEntry.RegKey, hive);
                // CreateSubKey on the parent with the bare ID names the same key the entry points
                // at.
                RegistryKey createdKey = parent.CreateSubKey(expanderEntry.RegistryID);

                if (createdKey != null)
                    return expanderEntry;
            }
            else if(entry.GetType() == typeof(CloudProviderCandidate))
            {
                // The entry gets its ID from the helper by EntryType, while the search below uses
                // the candidate's RegistryID; candidates built in this class take both from GetID.
                IExplorerEntry cloudProviderEntry = new CloudProviderEntry(allocationHelper.GetID(entry.EntryType), log);

                try
                {
                    RegistryKey main = Registry.CurrentUser;
                    main = main.OpenSubKey(RegistryPath.CLOUDPROVIDER_ENTRIES);

                    string[] _id = main.GetSubKeyNames();

                    foreach(var subId in _id)
                    {
                        if(subId.Equals(entry.RegistryID, StringComparison.OrdinalIgnoreCase))
                        {
                            // Reopened writable; the entry's own RegKey is not used for this
                            // write.
                            RegistryKey sub = main.OpenSubKey(entry.RegistryID, true);

                            string[] _sub = sub.GetValueNames();
                            foreach (var subItem in _sub)
                            {
                                // The value is overwritten only if it already exists; a provider
                                // key without it falls through, and the method returns null.
                                if (subItem.Equals("System.IsPinnedToNameSpaceTree", StringComparison.OrdinalIgnoreCase))
                                {
                                    // An int argument is written as a DWORD, matching the cast
                                    // used when the flag is read back.
                                    sub.SetValue("System.IsPinnedToNameSpaceTree", 1);
                                    return cloudProviderEntry;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Failures are logged at fatal level and fall through to the null return.
                    this.log.Fatal("Cannot remove " + entry.Name);
                    this.log.Fatal(ex.Message);
                }
            }
            else if(entry.GetType() == typeof(GroupFolderCandidate))
            {
                // Same flow as the cloud branch, against the group folder path: find the matching
                // subkey, then set an existing pinned value to 1.
                IExplorerEntry groupFolderEntry = new GroupFolderEntry(allocationHelper.GetID(entry.EntryType), log);

                try
                {
                    RegistryKey main = Registry.CurrentUser;
                    main = main.OpenSubKey(RegistryPath.LIBRARY_GROUPFOLDER);

                    string[] _id = main.GetSubKeyNames();

                    foreach (var subId in _id)
                    {
                        if (subId.Equals(entry.RegistryID, StringComparison.OrdinalIgnoreCase))
                        {
                            RegistryKey sub = main.OpenSubKey(entry.RegistryID, true);

                            string[] _sub = sub.GetValueNames();
                            foreach (var subItem in _sub)
                            {
                                if (subItem.Equals("System.IsPinnedToNameSpaceTree", StringComparison.OrdinalIgnoreCase))
                                {
                                    sub.SetValue("System.IsPinnedToNameSpaceTree", 1);
                                    return groupFolderEntry;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.log.Fatal("Cannot remove " + entry.Name);
                    this.log.Fatal(ex.Message);
                }
            }

            // Reached for an unmatched candidate type, a favorite whose CreateSubKey returned
            // null, a missing pinned value, or a caught exception.
            return null;
        }

        /// <summary>
        /// Reverses CreateEntry and returns a candidate with the entry's name, category, type and
        /// ID, so the UI can offer it again. The candidate is returned even when the registry
        /// change failed and was only logged; an unmatched entry type gives null.
        /// </summary>
        public IExplorerCandidate RemoveEntry(IExplorerEntry entry)
        {
            IExplorerCandidate candidate = null;

            if (entry.GetType() == typeof(FavoriteEntry))
            {
                candidate = new FavoriteCandidate()
                {
                    Name = entry.Name,
                    Category = entry.Category,
                    EntryType = entry.EntryType,
                    RegistryID = entry.RegistryID
                };

                // Favorites are removed by deleting the subkey under its parent, which is found
                // from the entry key's name. This branch has no try block, so a failure here
                // throws to the caller, and DeleteSubKey also throws if the key has subkeys of its
                // own.
                RegistryKey parent = this.GetParent(entry.RegKey, RegistryHive.LocalMachine);
                parent.DeleteSubKey(entry.RegistryID);
            }
            else if(entry.GetType() == typeof(CloudProviderEntry))
            {
                candidate = new CloudProviderCandidate()
                {
                    Name = entry.Name,
                    Category = entry.Category,
                    EntryType = entry.EntryType,
                    RegistryID = entry.RegistryID
                };

                try
                {
                    // Writes through the entry's own key, which works only when that key was
                    // opened writable. For an entry with IsWritable false, SetValue throws and the
                    // exception is logged. A key without the pinned value is left unchanged.
                    string[] subItems = entry.RegKey.GetValueNames();

                    foreach (var subItem in subItems)
                    {
                        if (subItem.Equals("System.IsPinnedToNameSpaceTree", StringComparison.OrdinalIgnoreCase))
                        {
                            // 0 hides the item but keeps its key, so GetCurrentCloudProvider no
                            // longer lists it while GetCloudProviderCandidates still offers it.
                            entry.RegKey.SetValue("System.IsPinnedToNameSpaceTree", 0);
                        }
                    }
                }
                catch(Exception ex)
                {

                    this.log.Fatal("Cannot remove " + candidate.Name);
                    this.log.Fatal(ex.Message);
                }
            }
            else if (entry.GetType() == typeof(GroupFolderEntry))
            {
                candidate = new GroupFolderCandidate()
                {
                    Name = entry.Name,
                    Category = entry.Category,
                    EntryType = entry.EntryType,
                    RegistryID = entry.RegistryID
                };

                try
                {
                    // Same unpin rule for group folders: an existing pinned value is set to 0, and
                    // failures are logged, not thrown.
                    string[] subItems = entry.RegKey.GetValueNames();

                    foreach (var subItem in subItems)
                    {
                        if (subItem.Equals("System.IsPinnedToNameSpaceTree", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.RegKey.SetValue("System.IsPinnedToNameSpaceTree", 0);
                        }
                    }
                }
                catch (Exception ex)
                {

                    this.log.Fatal("Cannot remove " + candidate.Name);
                    this.log.Fatal(ex.Message);
                }
            }


            return candidate;
        }

        /// <summary>
        /// Derives the parent of a key from its full name: the text between the first and the last
        /// backslash, which drops the hive prefix and the last component. The path is then opened
        /// writable under the hive given by the argument, whatever hive the key came from.
        /// ClassesRoot opens it under CurrentUser, and any other hive returns null.
        /// </summary>
        private RegistryKey GetParent(RegistryKey value, RegistryHive hive)
        {
            int start = value.Name.IndexOf(@"\");
            int end = value.Name.LastIndexOf(@"\");

            // Example: for HKEY_LOCAL_MACHINE\A\B\{X}, start is 18 and end is 22, so Substring(19,
            // 4) gives A\B\ with a trailing backslash.
            string temp = value.Name.Substring(start + 1, (end - start));
            RegistryKey main = null;
            switch (hive)
            {
                case RegistryHive.ClassesRoot:
                    main = Registry.CurrentUser.OpenSubKey(temp, true);
                    break;
                case RegistryHive.LocalMachine:
                    main = Registry.LocalMachine.OpenSubKey(temp, true);
                    break;
            }
            return main;
        }
    }
}
