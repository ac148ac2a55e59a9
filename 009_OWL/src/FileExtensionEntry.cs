/*
 * Gathers every handler the registry lists for the extension held in Name, and can delete the ones
 * marked invisible. LoadEntries runs from the constructor and again from UniqueApplicationEntries.
 * It first rebuilds the default-handler list, then fills _entries from the per-user and
 * machine-wide OpenWithList and OpenWithProgIDs keys and the perceived-type list, and finally
 * appends entries registered through AddAdditionalApplication. A loader marks an entry invisible
 * when no path resolves or FileExtensionSupportedByApplication returns false.
 * UniqueApplicationEntries merges and dedupes these lists, and CleanInvisible passes the invisible
 * ones to ApplicationEntry.Delete.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OWL;

public class FileExtensionEntry : IComparable<FileExtensionEntry>
{
    private string _name;
    public string Name
    {
        get => _name;
        set => _name = value;
    }

    /// <summary>
    /// Default-handler entries from GetStandardApps, replaced on each LoadEntries. Holds at most
    /// one StandardApplication entry, listed first, and at most one StandardApplicationRoot entry.
    /// </summary>
    private List<ApplicationEntry>? _standardApplications;

    /// <summary>
    /// Builds a fresh merged list on each get without removing duplicates, so a handler found both
    /// as default and in an open-with list appears twice.
    /// </summary>
    internal List<ApplicationEntry> ApplicationEntries
    {
        get
        {
            var entries = new List<ApplicationEntry>();

            // Add standard applications first if available
            if (_standardApplications != null && _standardApplications.Count > 0)
            {
                entries.AddRange(_standardApplications);
            }

            if (_entries != null && _entries.Count > 0)
            {
                entries.AddRange(_entries);
            }

            entries.Sort();

            return entries;
        }
    }

    /// <summary>
    /// GetStandardApps adds at most one StandardApplication entry and puts it first. This therefore
    /// returns the UserChoice handler when there is one, otherwise the handler named by the
    /// extension's default value, or null when neither resolved to a path.
    /// </summary>
    public ApplicationEntry? StandardApplication
    {
        get 
        {
            if (_standardApplications != null && _standardApplications.Count > 0)
            {
                var standardApps = _standardApplications.FindAll(p => p.Type == EntryType.StandardApplication);
                if (standardApps.Count == 1)
                    return standardApps[0];

                return _standardApplications[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Loader results plus the additional entries. Every LoadEntries clears and refills this list,
    /// so anything put here with AddApplication from outside is lost on the next load.
    /// </summary>
    private List<ApplicationEntry> _entries = new List<ApplicationEntry>();

    /// <summary>
    /// Entries from AddAdditionalApplication. They survive reloads and are copied into _entries at
    /// the end of each LoadEntries.
    /// </summary>
    private List<ApplicationEntry> _additionalEntries = new List<ApplicationEntry>();

    /// <summary>
    /// Reads the registry immediately, so construction costs a full LoadEntries walk.
    /// </summary>
    public FileExtensionEntry(string name)
    {
        _name = name;

        LoadEntries();
    }

    /// <summary>
    /// Re-reads the registry on every get, then builds a list holding each handler once by
    /// ApplicationEntry.Equals. Entries are offered in a fixed order: the default handler, other
    /// visible default entries, visible loaded entries, then all invisible ones. The first entry
    /// with a given path wins. The closing Sort reorders the result, so the offering order only
    /// decides which duplicate is kept.
    /// </summary>
    public List<ApplicationEntry> UniqueApplicationEntries
    {
        get
        {
            LoadEntries();

            var entries = new List<ApplicationEntry>();

            var standardApp = StandardApplication;
            
            // Always add the StandardApplication first if it exists
            if (standardApp != null)
                entries.Add(standardApp);

            // Split before the default-list loop, which appends invisible default entries to
            // invisibleEntries so they are considered last.
            var visibleEntries = _entries.FindAll(p => p.Visible);
            var invisibleEntries = _entries.FindAll(p => !p.Visible);

            // Add any additional entries from _standardApplications that weren't included above
            if (_standardApplications != null && _standardApplications.Count > 0)
            {
                foreach (var entry in _standardApplications)
                {
                    if (!entries.Contains(entry))
                    {
                        if (entry.Visible)
                            entries.Add(entry);
                        else
                            invisibleEntries.Add(entry);
                    }
                }
            }

            if (_entries != null && _entries.Count > 0)
            {
                foreach (var entry in visibleEntries)
                {
                    if (!entries.Contains(entry))
                        entries.Add(entry);
                }
            }

            if (invisibleEntries.Count > 0)
            {
                foreach (var entry in invisibleEntries)
                {
                    if (!entries.Contains(entry))
                        entries.Add(entry);
                }
            }

            entries.Sort();

            return entries;
        }
    }

    /// <summary>
    /// The loaders each append in turn, so per-user lists come before machine-wide ones within
    /// _entries. Among equal visible entries, UniqueApplicationEntries therefore keeps the one from
    /// the earlier loader.
    /// </summary>
    public void LoadEntries()
    {
        if (_entries == null)
            _entries = new List<ApplicationEntry>();

        _entries.Clear();

        _standardApplications = GetStandardApps();

        LoadCurrentUserOpenWithList();
        LoadCurrentUserProgIds();
        LoadAllOpenWithList();
        LoadAllProgIds();
        LoadPerceivedType();

        // Appended last, so entries from AddAdditionalApplication persist across reloads while
        // entries from AddApplication do not.
        _entries.AddRange(_additionalEntries);
    }

    internal List<ApplicationEntry> AdditionalEntries
    {
        get
        {
            if (_additionalEntries == null)
                _additionalEntries = new List<ApplicationEntry>();

            return _additionalEntries;
        }
    }

    /// <summary>
    /// Counts the merged list without deduplication, so the number can exceed
    /// UniqueApplicationEntries.Count.
    /// </summary>
    public int NumberOfApps
    {
        get
        {
            var numberOfApps = 0;

            if (ApplicationEntries != null)
                numberOfApps = ApplicationEntries.Count;

            return numberOfApps;
        }
    }

    /// <summary>
    /// Null is ignored. The loaders call this while LoadEntries runs; an entry added from outside
    /// disappears at the next LoadEntries.
    /// </summary>
    public void AddApplication(ApplicationEntry entry)
    {
        if (entry == null)
            return;

        if (_entries == null)
            _entries = new List<ApplicationEntry>();

        _entries.Add(entry);
    }

    /// <summary>
    /// Null is ignored. Entries added here are merged into _entries by every later LoadEntries
    /// until CleanInvisible removes them.
    /// </summary>
    internal void AddAdditionalApplication(ApplicationEntry entry)
    {
        if (entry == null)
            return;

        if (_additionalEntries == null)
            _additionalEntries = new List<ApplicationEntry>();

        _additionalEntries.Add(entry);
    }

    /// <summary>
    /// Orders extensions by name, ignoring case. A null other sorts after this instance, and an
    /// empty name on either side yields -1.
    /// </summary>
    public int CompareTo(FileExtensionEntry? other)
    {
        if (other == null)
        {
            return -1;
        }

        // Handle null or empty names robustly
        if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(other.Name))
            return 0;
        if (string.IsNullOrEmpty(Name))
            return -1;
        if (string.IsNullOrEmpty(other.Name))
            return -1;
        return string.Compare(Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
    }
    public override string ToString()
    {
        // Falls back to object.ToString, which gives the type name.
        if (string.IsNullOrEmpty(Name))
            return base.ToString();

        return Name;
    }

    /// <summary>
    /// Reads the per-user OpenWithList, whose single-letter values each name a handler and whose
    /// MRUList value orders those letters. A letter absent from MRUList gives an invisible entry;
    /// for example, MRUList "ba" with values a, b and c makes c invisible. The CurrentUser type
    /// with the letter as RegistryValue lets Delete remove both the value and its letter in
    /// MRUList.
    /// </summary>
    private void LoadCurrentUserOpenWithList()
    {
        var openWithPath = String.Format("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\OpenWithList", Name);
        using (var mrukey = Registry.CurrentUser.OpenSubKey(openWithPath))
        {
            if (mrukey != null)
            {
                string[] command_list = mrukey.GetValueNames();

                if (command_list.Length > 0)
                {
                    // get the Most Recently Used list
                    var mrulist = mrukey.GetValue("MRUList")?.ToString() ?? string.Empty;

                    foreach (string command in command_list)
                    {
                        // Only single-letter value names are entries; this skips the default value and the MRUList.
                        if (command.Length != 1)
                            continue;

                        // the command exist in mru list
                        var visible = !string.IsNullOrEmpty(mrulist) && mrulist.Contains(command);

                        var item = mrukey.GetValue(command)!.ToString() ?? string.Empty;

                        var path = OpenWithListLogic.DeterminePathFromApplication(item);

                        // Without a path from the application registration the entry is hidden,
                        // and the fallback path only fills Path and the display-name lookup.
                        if (string.IsNullOrEmpty(path))
                        {
                            visible = false;
                            path = OpenWithListLogic.DeterminePath(item);
                        }

                        if (!OpenWithListLogic.FileExtensionSupportedByApplication(item, Name))
                        {
                            visible = false;
                        }

                        // override name with app name if available
                        if (!String.IsNullOrEmpty(path))
                        {
                            // A resolved app name replaces the raw value data as the display name.
                            string? appname = OpenWithListLogic.DetermineAppName(path);

                            if (!String.IsNullOrEmpty(appname))
                                item = appname;
                        }

                        AddApplication(new ApplicationEntry(item, path, EntryType.CurrentUser, mrukey.ToString(), command, visible));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the per-user OpenWithProgIDs value names, each a ProgID, skipping the empty
    /// default-value name. An entry is invisible only when its ProgID resolves to no path. The
    /// display name is the app name, else the executable's file name, else the ProgID. The
    /// CurrentUserId type makes Delete remove the ProgID value.
    /// </summary>
    private void LoadCurrentUserProgIds()
    {
        var openWithProgIdPath = String.Format("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\OpenWithProgIDs", Name);
        using (var mrukey = Registry.CurrentUser.OpenSubKey(openWithProgIdPath))
        {
            if (mrukey != null)
            {
                // Read the command list
                string[] command_list = mrukey.GetValueNames();

                if (command_list.Length > 0)
                {
                    foreach (string command in command_list)
                    {
                        if (!String.IsNullOrEmpty(command))
                        {
                            var item = command;
                            var visible = true;

                            var path = OpenWithListLogic.DeterminePathFromProgId(command);

                            if (string.IsNullOrEmpty(path))
                                visible = false;

                            // Path keeps only the executable; the arguments are not used.
                            PathHelper.GetPathAndArguments(path, out string mainexe, out string args);

                            // override name with app name if available
                            if (!String.IsNullOrEmpty(mainexe))
                            {
                                string? appname = OpenWithListLogic.DetermineAppName(mainexe);

                                if (!String.IsNullOrEmpty(appname))
                                    item = appname;
                                else
                                {
                                    var root = Path.GetFileName(mainexe);

                                    if (!String.IsNullOrEmpty(root))
                                        item = root;
                                }
                            }

                            AddApplication(new ApplicationEntry(item, mainexe, EntryType.CurrentUserId, mrukey.ToString(), command, visible));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the machine-wide OpenWithList under HKEY_CLASSES_ROOT, where handlers are subkey names
    /// rather than values. There is no MRU order, so visibility depends only on path resolution and
    /// extension support. The AllUserRoot type with the subkey name as RegistryValue makes Delete
    /// remove that subkey tree.
    /// </summary>
    private void LoadAllOpenWithList()
    {
        var openWithPath = String.Format("{0}\\OpenWithList", Name);
        using (var mrukey = Registry.ClassesRoot.OpenSubKey(openWithPath))
        {
            if (mrukey != null)
            {
                // Read the command list
                string[] commandList = mrukey.GetSubKeyNames();

                if (commandList.Length > 0)
                {
                    foreach (string command in commandList)
                    {
                        var visible = true;

                        var commandValue = command;
                        var path = OpenWithListLogic.DeterminePathFromApplication(commandValue);

                        if (string.IsNullOrEmpty(path))
                        {
                            visible = false;
                            path = OpenWithListLogic.DeterminePath(commandValue);
                        }

                        if (!OpenWithListLogic.FileExtensionSupportedByApplication(commandValue, Name))
                        {
                            visible = false;
                        }

                        if (!String.IsNullOrEmpty(path))
                        {
                            string? appnamevalue = OpenWithListLogic.DetermineAppName(path);

                            if (!String.IsNullOrEmpty(appnamevalue))
                                commandValue = appnamevalue;
                        }

                        var fileExt = new ApplicationEntry(commandValue, path, EntryType.AllUserRoot, mrukey.ToString(), command, visible);

                        AddApplication(fileExt);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Machine-wide counterpart of LoadCurrentUserProgIds, with the same naming and visibility
    /// rules and type AllUserRootId. It does not skip an empty value name, so a default value
    /// present here also becomes an entry.
    /// </summary>
    private void LoadAllProgIds()
    {
        var openWithProgIdPath = String.Format("{0}\\OpenWithProgIDs", Name);
        using (var mrukey = Registry.ClassesRoot.OpenSubKey(openWithProgIdPath))
        {
            if (mrukey != null)
            {
                // Read the command list
                string[] commandList = mrukey.GetValueNames();

                if (commandList.Length > 0)
                {
                    foreach (string command in commandList)
                    {
                        var item = command;
                        var visible = true;

                        var path = OpenWithListLogic.DeterminePathFromProgId(item);

                        if (string.IsNullOrEmpty(path))
                            visible = false;

                        PathHelper.GetPathAndArguments(path, out string mainexe, out string args);

                        // override name with app name if available
                        if (!String.IsNullOrEmpty(mainexe))
                        {
                            string? appname = OpenWithListLogic.DetermineAppName(mainexe);

                            if (!String.IsNullOrEmpty(appname))
                                item = appname;
                            else
                            {
                                var root = Path.GetFileName(mainexe);

                                if (!String.IsNullOrEmpty(root))
                                    item = root;
                            }
                        }

                        AddApplication(new ApplicationEntry(item, mainexe, EntryType.AllUserRootId, mrukey.ToString(), command, visible));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the extension's PerceivedType value, for example "text", to the shared
    /// SystemFileAssociations\{type}\OpenWithList subkeys. Every entry made here uses the extension
    /// key with RegistryValue "PerceivedType". Delete on any one of them therefore removes the
    /// PerceivedType value itself, and none of these entries appear on the next load.
    /// </summary>
    private void LoadPerceivedType()
    {
        using (var rootkey = Registry.ClassesRoot.OpenSubKey((Name)))
        {
            if (rootkey != null)
            {
                var predType = rootkey.GetValue("PerceivedType");

                if (predType != null && !String.IsNullOrEmpty(predType.ToString()))
                {
                    var perceivedType = predType.ToString();
                    var openwithListPath = $"SystemFileAssociations\\{perceivedType}\\OpenWithList";

                    using (var mrukey = Registry.ClassesRoot.OpenSubKey(openwithListPath))
                    {
                        if (mrukey != null)
                        {
                            // Read the command list
                            string[] commandList = mrukey.GetSubKeyNames();

                            if (commandList.Length > 0)
                            {
                                foreach (string command in commandList)
                                {
                                    var entryCommand = command;
                                    var entryPath = "";
                                    var visible = true;

                                    // Only handlers with an Applications\{name} registration get
                                    // path and visibility checks. Without one, the entry keeps the
                                    // raw subkey name and an empty path, and stays visible.
                                    using (var appkey = Registry.ClassesRoot.OpenSubKey($"Applications\\{command}"))
                                    {
                                        if (appkey != null)
                                        {

                                            var path = OpenWithListLogic.DeterminePathFromApplication(command);

                                            if (String.IsNullOrEmpty(path))
                                            {
                                                visible = false;

                                                entryPath = OpenWithListLogic.DeterminePath(entryCommand);
                                            }
                                            else
                                            {
                                                // entryPath receives the executable without its
                                                // arguments.
                                                PathHelper.GetPathAndArguments(path, out entryPath, out string args);

                                                // get the supported formats
                                                using (var formatkey = appkey.OpenSubKey("SupportedTypes"))
                                                {
                                                    if (formatkey != null)
                                                    {
                                                        List<string> fileextensions = new List<string>(formatkey.GetValueNames());

                                                        // SupportedTypes, when present, limits the app to
                                                        // the listed extensions, compared here
                                                        // ignoring case.
                                                        if (!fileextensions.Contains(Name, StringComparer.OrdinalIgnoreCase))
                                                            visible = false;
                                                    }
                                                }
                                            }

                                            if (!String.IsNullOrEmpty(entryPath))
                                            {
                                                string? appnamevalue = OpenWithListLogic.DetermineAppName(entryPath);

                                                if (!String.IsNullOrEmpty(appnamevalue))
                                                    entryCommand = appnamevalue;
                                            }
                                        }
                                    }

                                    AddApplication(new ApplicationEntry(entryCommand, entryPath, EntryType.PerceivedType, rootkey.ToString(), "PerceivedType", visible));
                                }
                            }
                            else
                            {
                                // An OpenWithList with no subkeys, or none at all, leaves only an
                                // invisible placeholder named after the perceived type.
                                AddApplication(new ApplicationEntry(predType.ToString(), "", EntryType.PerceivedType, rootkey.ToString(), "PerceivedType", false));
                            }
                        }
                        else
                        {
                            AddApplication(new ApplicationEntry(predType.ToString(), "", EntryType.PerceivedType, rootkey.ToString(), "PerceivedType", false));
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Builds the default-handler list from the per-user UserChoice ProgID, then from the ProgID in
    /// the extension key's default value. An entry is made only when a path resolves, named by the
    /// app name or else the file name without extension. The UserChoice entry is always visible;
    /// the default-value entry is visible only when no UserChoice entry was made.
    /// </summary>
    private List<ApplicationEntry> GetStandardApps()
    {
        var standardApps = new List<ApplicationEntry>();

        using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(string.Format("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\UserChoice", Name)))
        {
            if (userChoiceKey != null)
            {
                var targetApp = userChoiceKey.GetValue("Progid");

                if (targetApp != null)
                {
                    var progId = targetApp.ToString();

                    if (!string.IsNullOrEmpty(progId))
                    {
                        string? appPath = null;
                        if (progId.StartsWith("Applications\\", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Strips the 13-character "Applications\" prefix, so
                            // Applications\app.exe is resolved as app.exe.
                            appPath = OpenWithListLogic.DeterminePathFromApplication(progId.Substring(13));
                        }
                        else
                        {
                            appPath = OpenWithListLogic.DeterminePathFromProgId(progId);
                        }

                        if (!string.IsNullOrEmpty(appPath))
                        {
                            string displayName = Path.GetFileNameWithoutExtension(appPath);
                            var appName = OpenWithListLogic.DetermineAppName(appPath);
                            if (!string.IsNullOrEmpty(appName))
                                displayName = appName;

                            var entry = new ApplicationEntry(displayName, appPath, EntryType.StandardApplication, userChoiceKey.ToString(), "Progid", true);
                            standardApps.Add(entry);
                        }
                    }
                }
            }
        }

        using (var rootkey = Registry.ClassesRoot.OpenSubKey((Name)))
        {
            if (rootkey != null)
            {
                var appkey = rootkey.GetValue("");

                if (appkey != null && !String.IsNullOrEmpty(appkey.ToString()))
                {
                    var path = OpenWithListLogic.DeterminePathFromProgId(appkey.ToString());

                    if (!string.IsNullOrEmpty(path))
                    {
                        string displayName = Path.GetFileNameWithoutExtension(path);
                        var appName = OpenWithListLogic.DetermineAppName(path);
                        if (!string.IsNullOrEmpty(appName))
                            displayName = appName;

                        // An empty RegistryValue means Delete would clear the extension key's
                        // default value.
                        var entry = new ApplicationEntry(displayName, path, EntryType.StandardApplicationRoot, rootkey.ToString(), "", standardApps.Count == 0);

                        standardApps.Add(entry);
                    }
                }
            }
        }

        return standardApps;
    }

    /// <summary>
    /// Deletes every invisible entry in _entries, which holds loaded and additional entries but not
    /// the default handlers, so those are never removed here. With simulation set, Delete changes
    /// nothing. Otherwise a second pass calls Delete with simulation off and drops each entry from
    /// _additionalEntries, so a later LoadEntries does not re-add it. _entries keeps the deleted
    /// entries until the next LoadEntries.
    /// </summary>
    public void CleanInvisible(bool simulation)
    {
        var cleanUp = new List<ApplicationEntry>();

        // does this entry exist?
        if (_entries != null && _entries.Count > 0)
        {
            var inVisibleEntries = _entries.FindAll(p => p.Visible == false);
            cleanUp.AddRange(inVisibleEntries);
        }

        if (cleanUp.Count > 0)
        {
            foreach (var app in cleanUp)
            {
                app.Delete(simulation);
            }

            if (!simulation)
            {
                foreach (var app in cleanUp)
                {
                    app.Delete(false);

                    if (_additionalEntries != null && _additionalEntries.Contains(app))
                        _additionalEntries.Remove(app);
                }
            }
        }
    }
}
