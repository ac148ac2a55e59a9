/*
 * Represents an autostart item stored as a shortcut file in a startup folder, either the current
 * user's or the all-users one, and keeps that file in step with the entry's state. Enabling and
 * disabling move the shortcut between the activated folder and a hidden disabled folder, both
 * chosen by AutostartHelper.FolderPathOfItem from the type and status. Changing the start user
 * moves the shortcut to the other type's folder. Create, Delete and Exists all act on
 * PathToShortcut, so every move updates that path after the file is moved. An entry whose Path
 * equals PathToShortcut can be split by SolveExeProblem into a moved target plus a new shortcut.
 */
using System;
using System.IO;
using VelneRa.Base;
using VelneRa.Enums;
using VelneRa.Helpers;
using VelneRa.Interfaces;

namespace VelneRa.Models
{
    public class AutostartFolderEntry : AutostartEntryBase, IEquatable<AutostartEntryBase>
    {
        #region Contructors

        /// <summary>
        /// Leaves every property at its default, skipping the type and status checks of the other
        /// constructor.
        /// </summary>
        public AutostartFolderEntry()
        {
        }

        /// <summary>
        /// Builds an entry from known values without touching the file system, so PathToShortcut
        /// may name a file that does not exist.
        /// </summary>
        public AutostartFolderEntry(AutorunType type, bool autostart, string name, string path, string arguments, string pathToShortcut, bool isNotALink = false)
        {
            IsNotAlink = isNotALink;
            PathToShortcut = pathToShortcut;
            AutorunType = type;
            Name = name;
            Path = path;
            Arguments = arguments;

            // The type fixes the start user: AllUsersAutorun gives AllUsers and UserAutorun gives
            // ActualUser. Any other type throws ArgumentException.
            if (type == AutorunType.AllUsersAutorun)
                StartUser = StartUser.AllUsers;
            else if (type == AutorunType.UserAutorun)
                StartUser = StartUser.ActualUser;
            else
                throw new ArgumentException("Type " + type + " is invalid for AutostartFolderEntry");

            if (autostart)
                Status = Status.Activated;
            else
                Status = Status.Deactivated;
        }

        #endregion Contructors

        #region Properties

        public string PathToShortcut { get; set; }

        public bool IsNotAlink { get; private set; }

        /// <summary>
        /// True only when PathToShortcut is non-empty and a file exists there; a null path yields
        /// false rather than an exception.
        /// </summary>
        public override bool Exists
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PathToShortcut) && File.Exists(this.PathToShortcut))
                    return true;
                else
                    return false;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writes a shortcut only when none exists, so an existing file is never overwritten.
        /// Arguments are copied only when non-empty. The working directory is the target's folder,
        /// e.g. C:\Tools\app.exe gives C:\Tools. Status is not consulted.
        /// </summary>
        public override void Create()
        {
            if (!Exists)
            {
                Shortcut shrtct = new Shortcut(this.Path);
                if (!string.IsNullOrEmpty(this.Arguments))
                    shrtct.Arguments = this.Arguments;
                shrtct.WorkingDirectory = System.IO.Path.GetDirectoryName(this.Path);
                shrtct.Save(this.PathToShortcut);
                OnPropertyChanged("Exists");
            }
        }

        /// <summary>
        /// A missing or empty path is ignored without error, and the entry's properties stay as
        /// they are.
        /// </summary>
        public override void Delete()
        {
            if (!string.IsNullOrEmpty(PathToShortcut) && File.Exists(PathToShortcut))
            {
                File.Delete(PathToShortcut);
                OnPropertyChanged("Exists");
            }
        }

        /// <summary>
        /// Moves the shortcut between the activated and disabled folders of the current type. Any
        /// status other than Activated or Deactivated throws InvalidOperationException. If the
        /// folder or the file name is empty, nothing changes, not even Status.
        /// </summary>
        public override void ChangeStatus(Status newStatus)
        {
            if (this.Status == newStatus)
                return;

            string path = null;

            if (newStatus == Status.Activated)
                path = AutostartHelper.FolderPathOfItem(this.AutorunType, true);
            else if (newStatus == Status.Deactivated)
                path = AutostartHelper.FolderPathOfItem(this.AutorunType, false);
            else
                throw new InvalidOperationException(newStatus + " is not supported by AutostartFolderEntry!");

            string file = System.IO.Path.GetFileName(this.PathToShortcut);
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(file))
            {
                // The disabled folder may not exist yet, so it is created hidden before the move.
                if (newStatus == Status.Deactivated)
                    CreateAutorunsDisabledFolder(path);

                path = System.IO.Path.Combine(path, file);
                // A file already at the target is deleted first because File.Move does not
                // overwrite. If the source is gone, no move happens, but the path and status are
                // still updated.
                if (File.Exists(this.PathToShortcut))
                {
                    if (File.Exists(path))
                        File.Delete(path);

                    File.Move(this.PathToShortcut, path);
                }
                this.PathToShortcut = path;
                this.Status = newStatus;
            }
        }

        /// <summary>
        /// Moves the shortcut to the startup directory of the actual user
        /// or to the startup directory of "All Users".
        /// </summary>
        /// <param name="newStartUser">The user the entry should start for</param>
        public override void ChangeStartUser(StartUser newStartUser)
        {
            if (this.StartUser == newStartUser)
                return;

            string path = null;

            // Looks up the counterpart type's folder for the current status. An enabled entry
            // therefore lands in the other startup folder, and a disabled one in the other
            // disabled folder.
            AutorunType newType;
            if (newStartUser == StartUser.AllUsers)
            {
                // The target folder depends on the new type; AutorunType itself is only changed
                // together with the shortcut path and start user below.
                newType = AutorunType.AllUsersAutorun;
                path = AutostartHelper.FolderPathOfItem(newType, this.Status == Status.Activated);
            }
            else
            {
                newType = AutorunType.UserAutorun;
                path = AutostartHelper.FolderPathOfItem(newType, this.Status == Status.Activated);
            }

            // Unlike ChangeStatus, this does not check that the source exists or clear the target,
            // so File.Move can throw on either; the entry is then left unchanged.
            string file = System.IO.Path.GetFileName(this.PathToShortcut);
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(file))
            {
                if (this.Status == Status.Deactivated)
                    CreateAutorunsDisabledFolder(path);

                path = System.IO.Path.Combine(path, file);
                File.Move(this.PathToShortcut, path);
                this.AutorunType = newType;
                this.PathToShortcut = path;
                this.StartUser = newStartUser;
            }
        }

        /// <summary>
        /// Copies through the main constructor, so any status other than Activated becomes
        /// Deactivated in the clone.
        /// </summary>
        public override IAutostartEntry Clone()
        {
            return new AutostartFolderEntry(this.AutorunType, (this.Status == Status.Activated), this.Name, this.Path, this.Arguments, this.PathToShortcut, this.IsNotAlink);
        }

        /// <summary>
        /// Mixes the shortcut path into the base hash when present, e.g. base 5 and path hash 7
        /// give 5 * 23 + 7 = 122. Overflow wraps in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            if (!string.IsNullOrEmpty(this.PathToShortcut))
                result = (result * 23) + PathToShortcut.GetHashCode();
            return result;
        }

        /// <summary>
        /// If obj is not an AutostartFolderEntry, the cast yields null and the typed overload
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj) && this.Equals(obj as AutostartFolderEntry);
        }

        /// <summary>
        /// Two entries count as equal exactly when their hash codes match.
        /// </summary>
        public bool Equals(AutostartFolderEntry other)
        {
            if (other == null)
                return false;

            return this.GetHashCode() == other.GetHashCode();
        }

        /// <summary>
        /// Saves the shortcut on disk and returns an activated entry for it. Without a name, the
        /// file name without extension is used, e.g. C:\Tools\app.exe gives app and app.lnk in the
        /// activated folder. AllUsers selects AllUsersAutorun and any other user UserAutorun. An
        /// empty folder path throws ApplicationException before anything is written.
        /// </summary>
        public static AutostartFolderEntry CreateEntry(StartUser user, string path, string parameter, string name)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Path is null or empty");

            if (string.IsNullOrEmpty(name))
                name = System.IO.Path.GetFileNameWithoutExtension(path);

            //determin type of item
            AutorunType type = AutorunType.UserAutorun;
            if (user == StartUser.AllUsers)
                type = AutorunType.AllUsersAutorun;

            //get path for shortcut
            string shortcutpath = AutostartHelper.FolderPathOfItem(type, true);
            if (string.IsNullOrEmpty(shortcutpath))
                throw new ApplicationException("Shortcutpath could not be created!");

            //get full shortcut path
            shortcutpath = System.IO.Path.Combine(shortcutpath, name + ".lnk");

            //create shortcut
            Shortcut shrtct = new Shortcut(path);
            if (!string.IsNullOrEmpty(parameter))
                shrtct.Arguments = parameter;
            shrtct.WorkingDirectory = System.IO.Path.GetDirectoryName(path);
            shrtct.Save(shortcutpath);

            AutostartFolderEntry entry = new AutostartFolderEntry(type, true, name, path, parameter, shortcutpath);
            return entry;
        }

        /// <summary>
        /// Acts only when Path equals PathToShortcut. The file moves into a subfolder of
        /// destinationFolder named Name, or into destinationFolder itself if that subfolder is
        /// still absent. A shortcut is then saved beside the old location, e.g. Startup\tool.exe
        /// with Name tool and destination D:\Keep becomes D:\Keep\tool\tool.exe plus
        /// Startup\tool.lnk.
        /// </summary>
        public void SolveExeProblem(string destinationFolder)
        {
            if (this.Path.Equals(this.PathToShortcut))
            {
                string path = System.IO.Path.Combine(destinationFolder, this.Name);
                if (!string.IsNullOrEmpty(path))
                {
                    // path doesn't exists: create a new directory
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                    // check whether path is exists
                    if (!Directory.Exists(path))
                        path = destinationFolder;

                    // move exe file to a safer directory
                    string file = System.IO.Path.GetFileName(this.Path);
                    if (File.Exists(this.Path) && !string.IsNullOrEmpty(file))
                    {
                        path = System.IO.Path.Combine(path, file);
                        File.Move(this.Path, path);

                        // create a shortcut and link it
                        Shortcut shrtct = new Shortcut(path);
                        // Only the working directory is set, so Arguments are not carried into
                        // this shortcut.
                        shrtct.WorkingDirectory = System.IO.Path.GetDirectoryName(path);

                        // generate old shortcut path
                        string oldShortcutPath = System.IO.Path.GetFileNameWithoutExtension(this.Path) + ".lnk";

                        // GetDirectoryName returns null for a root path; the bare file name is
                        // then used as the shortcut path.
                        string dir = System.IO.Path.GetDirectoryName(this.PathToShortcut);
                        if (dir != null)
                            oldShortcutPath = System.IO.Path.Combine(dir, oldShortcutPath);

                        // save the shortcut
                        shrtct.Save(oldShortcutPath);

                        // finishing and set new paths
                        this.PathToShortcut = oldShortcutPath;
                        this.Path = path;

                        this.IsNotAlink = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Hidden only on a folder it creates; an existing folder keeps its attributes.
        /// </summary>
        private static void CreateAutorunsDisabledFolder(string fullPath)
        {
            if (!Directory.Exists(fullPath))
            {
                DirectoryInfo dirInfo = Directory.CreateDirectory(fullPath);
                dirInfo.Attributes = dirInfo.Attributes | FileAttributes.Hidden;
            }
        }

        #endregion Methods
    }
}
