/*
 * Represents an autostart command stored in the registry and keeps the registry in step with the
 * entry's status and start user. Ordinary types store one named value per entry. The four special
 * types instead keep several commands in one shared space-separated string value, so each
 * operation branches on IsSpecial. AutostartHelper supplies the root key, the key path for the
 * activated or deactivated state, and the shared value name. Moves write to the new location first
 * and delete from the old one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using VelneRa.Base;
using VelneRa.Enums;
using VelneRa.Helpers;
using VelneRa.Interfaces;

namespace VelneRa.Models
{
    public class RegistryEntry : AutostartEntryBase
    {
        #region Contructors

        /// <summary>
        /// StartUser follows the type: types in OneUserAutorunType give ActualUser, all others
        /// AllUsers. The path argument is a whole stored command and is split into Path and
        /// Arguments.
        /// </summary>
        public RegistryEntry(AutorunType type, bool autostart, string name, string path)
        {
            AutorunType = type;

            if (autostart)
                Status = Status.Activated;
            else
                Status = Status.Deactivated;

            if (AutostartHelper.OneUserAutorunType.Contains(type)) //check if registry entry for "User-only" or "All Users"
                StartUser = StartUser.ActualUser;
            else
                StartUser = StartUser.AllUsers;

            this.Name = name;
            string newPath;
            string arguments;
            GetPathAndArguments(path, out newPath, out arguments);
            this.Path = newPath;
            this.Arguments = arguments;
        }

        /// <summary>
        /// Splits at the first .exe, ignoring case, after trimming outer quotes and spaces. E.g.
        /// "C:\Tools\app.exe" -min trims to C:\Tools\app.exe" -min and is cut after .exe. The
        /// remainder " -min then loses its quote and space, giving -min. A command ending in .exe
        /// or lacking it becomes the whole path with empty arguments. Null or empty input gives two
        /// empty strings.
        /// </summary>
        private void GetPathAndArguments(string path, out string newPath, out string arguments)
        {
            newPath = "";
            arguments = "";
            if (!string.IsNullOrEmpty(path))
            {
                string tmpPath = null;
                tmpPath = path.Trim('"');
                tmpPath = tmpPath.Trim(' ');
                var index = tmpPath.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
                if (index > -1 && index + 4 != tmpPath.Length)
                {
                    newPath = tmpPath.Substring(0, index + 4);
                    arguments = tmpPath.Substring(index + 4);
                    arguments   = arguments.Trim('"');
                    arguments = arguments.Trim(' ');
                }
                else
                    newPath = tmpPath;
            }
        }

        #endregion Contructors

        #region Properties

        public override bool Exists
        {
            get
            {
                if (IsSpecial())
                    return EntryExistsSpecial();
                else
                    return EntryExistsNormal();
            }
        }

        /// <summary>
        /// Opens the key for the current status read-only and looks for a value named exactly Name;
        /// a missing root or key gives false.
        /// </summary>
        private bool EntryExistsNormal()
        {
            RegistryKey root = AutostartHelper.RootKeyOfItem(this.AutorunType);
            string keyPath = AutostartHelper.RegistryPathOfItem(this.AutorunType, this.Status == Status.Activated);

            if (root != null)
            {
                RegistryKey tmpKey = root.OpenSubKey(keyPath, false);
                if (tmpKey != null && tmpKey.GetValueNames().Contains(this.Name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the current status's key read-only. Returns null when the root is unknown, the
        /// path is empty or the key is absent.
        /// </summary>
        public RegistryKey RegistryKey
        {
            get
            {
                    var rootKey = AutostartHelper.RootKeyOfItem(this.AutorunType);
                    var keyPath = AutostartHelper.RegistryPathOfItem(this.AutorunType, this.Status == Status.Activated);
                    if (rootKey != null && !string.IsNullOrEmpty(keyPath))
                        return rootKey.OpenSubKey(keyPath);
                return null;
            }

        }

        /// <summary>
        /// Reads the shared value and parses each space-separated token with GetPathAndArguments.
        /// Returns true when a token yields exactly this Path and Arguments.
        /// </summary>
        private bool EntryExistsSpecial()
        {
            string keyPath = AutostartHelper.RegistryPathOfItem(this.AutorunType, this.Status == Status.Activated);
            RegistryKey root = AutostartHelper.RootKeyOfItem(this.AutorunType);
            RegistryKey tmpKey = root.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadSubTree);

            if (tmpKey != null)
            {
                string value = tmpKey.GetValue(AutostartHelper.RegistryValueOfItem(this.AutorunType)) as string;
                if (!string.IsNullOrEmpty(value))
                {
                    string[] values = value.Split(' ');

                    if (values.Length > 0)
                    {
                        foreach (string item in values)
                        {
                            string path;
                            string arguments;
                            GetPathAndArguments(item, out path, out arguments);
                            if (this.Path == path && this.Arguments == arguments)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Does nothing when Exists already reports the entry. Otherwise it writes under the
        /// activated key path. With arguments, the command is the quoted path, a space and the
        /// arguments, e.g. "C:\Tools\app.exe" -min; without them it is the bare path. Special types
        /// append it to the shared list, while others write a value named Name.
        /// </summary>
        public override void Create()
        {
            if (!Exists)
            {
                RegistryKey rootKey = AutostartHelper.RootKeyOfItem(this.AutorunType);
                string keyPath = AutostartHelper.RegistryPathOfItem(this.AutorunType, true);
                if (rootKey != null && !string.IsNullOrEmpty(keyPath))
                {
                    string filePath = this.Path;
                    if(!string.IsNullOrEmpty(this.Arguments))
                    {
                        filePath = "\"" + this.Path + "\" " + this.Arguments;
                    }
                    if (IsSpecial())
                        InsertToRegistryArray(rootKey, keyPath, AutostartHelper.RegistryValueOfItem(this.AutorunType), filePath);
                    else
                        CreateRegistryEntry(rootKey, keyPath, this.Name, filePath);
                }
            }
        }

        /// <summary>
        /// Works on the key matching the current status. For special types, the token equal to Name
        /// is removed from the shared list.
        /// </summary>
        public override void Delete()
        {
            if (IsSpecial())
                DeleteSpecial(this.AutorunType, this.Status == Status.Activated, this.Name);
            else
                DeleteNormal(this.AutorunType, this.Status == Status.Activated, this.Name);
        }

        /// <summary>
        /// Activated enables and any other allowed status disables. Status is set only after the
        /// registry calls return, so a failing call leaves it unchanged.
        /// </summary>
        public override void ChangeStatus(Status newStatus)
        {
            if (newStatus == Status.Delayed)
                throw new ApplicationException("Delay not supported for RegistryEntry");

            if (this.Status == newStatus)
                return;

            //determine if entry is a simple key or a combined string
            if (IsSpecial())
                EnableDisableSpecial(this.AutorunType, this.Name, newStatus == Status.Activated);
            else
                EnableDisableNormal(this.AutorunType, this.Name, this.PathWithParameter, newStatus == Status.Activated);

            this.Status = newStatus;
        }

        /// <summary>
        /// When the current type already serves the requested user, only StartUser changes and the
        /// registry is left alone. Otherwise RegistryUserChangeKey maps the type to its
        /// counterpart; its indexer throws KeyNotFoundException for a type it lacks. The data is
        /// written there before being removed from the old location, in the folder of the current
        /// status.
        /// </summary>
        public override void ChangeStartUser(StartUser newStartUser)
        {
            if (newStartUser == this.StartUser)
                return;

            //determine if registry entry type is "One User"
            bool oneUserOnly = AutostartHelper.OneUserAutorunType.Contains(this.AutorunType);

            //check if current user setting can be keep
            if (oneUserOnly && newStartUser == StartUser.ActualUser)
            {
                this.StartUser = StartUser.ActualUser;
                return;
            }
            else if (!oneUserOnly && newStartUser == StartUser.AllUsers)
            {
                this.StartUser = StartUser.AllUsers;
                return;
            }

            //get the new registry entry type
            var tmpType = AutostartHelper.RegistryUserChangeKey[this.AutorunType];

            //determine if entry is a simple key or a combined string
            if (IsSpecial())
                ChangeUserSpecial(this.AutorunType, tmpType, this.Path, this.Status == Status.Activated);
            else
                ChangeUserNormal(this.AutorunType, tmpType, this.Name, this.PathWithParameter, this.Status == Status.Activated);

            //change user
            this.StartUser = newStartUser;
            this.AutorunType = tmpType;
        }

        /// <summary>
        /// Rebuilds from PathWithParameter, which the constructor splits again. Any status other
        /// than Activated becomes Deactivated.
        /// </summary>
        public override IAutostartEntry Clone()
        {
            return new RegistryEntry(this.AutorunType, (this.Status == Status.Activated), this.Name, this.PathWithParameter);
        }

        /// <summary>
        /// Adds nothing to the base hash, so equality below rests only on the fields the base
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && this.Equals(obj as RegistryEntry);
        }

        public bool Equals(RegistryEntry other)
        {
            if (other == null)
                return false;

            return this.GetHashCode() == other.GetHashCode();
        }

        /// <summary>
        /// Writes a value named name, defaulting to the file name without extension, under the
        /// activated key of UserRun, or LocalRun for AllUsers. E.g. C:\Tools\app.exe with -min is
        /// stored as "C:\Tools\app.exe" -min, which the constructor splits back. With no root or
        /// key path nothing is written, but an activated entry is still returned.
        /// </summary>
        public static RegistryEntry CreateEntry(StartUser user, string path, string parameter, string name)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Path is null or empty");

            if (string.IsNullOrEmpty(name))
                name = System.IO.Path.GetFileNameWithoutExtension(path);

            //determin type of item
            AutorunType type = AutorunType.UserRun;
            if (user == StartUser.AllUsers)
                type = AutorunType.LocalRun;

            //get registry key and registry path
            RegistryKey rootKey = AutostartHelper.RootKeyOfItem(type);
            string keyPath = AutostartHelper.RegistryPathOfItem(type, true);

            if (rootKey != null && !string.IsNullOrEmpty(keyPath))
            {
                // create registry entry
                if (!string.IsNullOrEmpty(parameter))
                {
                    path = "\"" + path + "\" " + parameter;
                }

                CreateRegistryEntry(rootKey, keyPath, name, path);
            }

            RegistryEntry entry = new RegistryEntry(type, true, name, path);
            return entry;
        }

        /// <summary>
        /// CreateSubKey opens or creates the key, so no existence check is needed. A value of the
        /// same name is overwritten.
        /// </summary>
        private static void CreateRegistryEntry(RegistryKey root, string keyPath, string valName, string valValue)
        {
            RegistryKey tmpKey = root.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (tmpKey != null)
                tmpKey.SetValue(valName, valValue);
        }

        /// <summary>
        /// Both sides use the same status, so an inactive entry stays inactive. Writing first means
        /// a failure there leaves the old value in place.
        /// </summary>
        private void ChangeUserNormal(AutorunType oldType, AutorunType newType, string name, string path, bool enable)
        {
            RegistryKey oldRootkey = AutostartHelper.RootKeyOfItem(oldType);
            RegistryKey newRootkey = AutostartHelper.RootKeyOfItem(newType);
            string oldKeypath = AutostartHelper.RegistryPathOfItem(oldType, enable);
            string newKeypath = AutostartHelper.RegistryPathOfItem(newType, enable);

            CreateRegistryEntry(newRootkey, newKeypath, name, path);
            DeleteRegistryEntry(oldRootkey, oldKeypath, name);
        }

        /// <summary>
        /// Moves the value from the key of the opposite state to the key of the requested one,
        /// writing first and deleting second.
        /// </summary>
        private void EnableDisableNormal(AutorunType type, string name, string path, bool enable)
        {
            RegistryKey rootKey = AutostartHelper.RootKeyOfItem(type);
            string oldKeyPath = AutostartHelper.RegistryPathOfItem(type, !enable);
            string newKeyPath = AutostartHelper.RegistryPathOfItem(type, enable);

            CreateRegistryEntry(rootKey, newKeyPath, name, path);
            DeleteRegistryEntry(rootKey, oldKeyPath, name);
        }

        private void DeleteNormal(AutorunType type, bool autostart, string name)
        {
            RegistryKey rootKey = AutostartHelper.RootKeyOfItem(type);
            string keyPath = AutostartHelper.RegistryPathOfItem(type, autostart);

            DeleteRegistryEntry(rootKey, keyPath, name);
        }

        /// <summary>
        /// A missing key is skipped, and a missing value is ignored because throwOnMissingValue is
        /// false.
        /// </summary>
        private static void DeleteRegistryEntry(RegistryKey root, string keyPath, string valName)
        {
            RegistryKey tmpKey = root.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (tmpKey != null)
                tmpKey.DeleteValue(valName, false);
        }

        /// <summary>
        /// True for the four types whose entries share one space-separated string value instead of
        /// owning a value each.
        /// </summary>
        public bool IsSpecial()
        {
            return (AutorunType.UserSpecialRun == AutorunType || AutorunType.UserSpecialLoad == AutorunType ||
                AutorunType.LocalSpecialRun == AutorunType || AutorunType.LocalSpecialLoad == AutorunType);
        }

        private void DeleteSpecial(AutorunType type, bool autostart, string name)
        {
            RegistryKey rootKey = AutostartHelper.RootKeyOfItem(type);
            string keyPath = AutostartHelper.RegistryPathOfItem(type, autostart);
            string keyValue = AutostartHelper.RegistryValueOfItem(type);

            DeleteFromRegistryArray(rootKey, keyPath, keyValue, name);
        }

        /// <summary>
        /// Moves the path token from the old type's shared list to the new type's within the same
        /// status, inserting before removing.
        /// </summary>
        private void ChangeUserSpecial(AutorunType oldType, AutorunType newType, string path, bool enable)
        {
            RegistryKey oldRootkey = AutostartHelper.RootKeyOfItem(oldType);
            RegistryKey newRootkey = AutostartHelper.RootKeyOfItem(newType);
            string oldKeypath = AutostartHelper.RegistryPathOfItem(oldType, enable);
            string newKeypath = AutostartHelper.RegistryPathOfItem(newType, enable);
            string oldValue = AutostartHelper.RegistryValueOfItem(oldType);
            string newValue = AutostartHelper.RegistryValueOfItem(newType);

            InsertToRegistryArray(newRootkey, newKeypath, newValue, path);
            DeleteFromRegistryArray(oldRootkey, oldKeypath, oldValue, path);
        }

        /// <summary>
        /// Inserts into the target state's list before removing from the other, so a failing insert
        /// leaves the old list untouched.
        /// </summary>
        private void EnableDisableSpecial(AutorunType type, string name, bool enable)
        {
            RegistryKey rootKey = AutostartHelper.RootKeyOfItem(type);
            string oldKeyPath = AutostartHelper.RegistryPathOfItem(type, !enable);
            string newKeyPath = AutostartHelper.RegistryPathOfItem(type, enable);
            string keyValue = AutostartHelper.RegistryValueOfItem(type);

            InsertToRegistryArray(rootKey, newKeyPath, keyValue, name);
            DeleteFromRegistryArray(rootKey, oldKeyPath, keyValue, name);
        }

        /// <summary>
        /// Adds value to a space-separated list only when absent; empty items are dropped, so an
        /// empty list becomes the value alone.
        /// </summary>
        private static void InsertToRegistryArray(RegistryKey root, string keyName, string keyValue, string value)
        {
            RegistryKey tmpKey = root.CreateSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (tmpKey != null)
            {
                // A missing value reads as an empty string. Matching is exact, so "a.exe b.exe"
                // plus c.exe becomes "a.exe b.exe c.exe", and adding a.exe again writes nothing.
                string val = (string)tmpKey.GetValue(keyValue, string.Empty);
                List<string> values = new List<string>(val.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                if (!values.Contains(value))
                {
                    values.Add(value);
                    value = string.Join(" ", values.ToArray());
                    tmpKey.SetValue(keyValue, value);
                }
            }
        }

        /// <summary>
        /// Creates the key if absent, then removes the first token equal to value and writes the
        /// rest joined by spaces. If the token is absent, nothing is written.
        /// </summary>
        private static void DeleteFromRegistryArray(RegistryKey root, string keyName, string keyValue, string value)
        {
            var tmpKey = root.CreateSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            string val = (string)tmpKey.GetValue(keyValue, string.Empty);
            // This split keeps empty items, so "a.exe  b.exe" with two spaces, minus a.exe,
            // becomes ["", "b.exe"] and is written as " b.exe".
            List<string> values = new List<string>(val.Split(' '));
            if (values.Contains(value))
            {
                values.Remove(value);
                value = string.Join(" ", values.ToArray());
                tmpKey.SetValue(keyValue, value);
            }
        }

        #endregion Methods
    }
}
