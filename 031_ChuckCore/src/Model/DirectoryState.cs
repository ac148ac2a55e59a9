/*
 * Models a directory found on a disk, optionally tied to a parent directory and a directory
 * pattern, and carries it through deletion. Construction registers the state with its disk through
 * the base class and, when a parent is given, with that parent's subdirectory list; files add
 * themselves to the file list. Delete builds the full drive path and walks the tree depth first,
 * skipping reparse points. Files are kept, and a directory is removed only when it holds no files,
 * each removal running on a pool thread with a two second wait. Shredding falls back to the same
 * Delete, and a helper orders states longest path first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ChuckCore.Collections;
using ChuckCore.ErrorHandling;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;
using Shredder;

namespace ChuckCore.Model
{
    /// <summary>
    /// Describes the state (generated result) of cleaning Directory by ChuckChrome
    /// </summary>
    public class DirectoryState : DiskDataState, IHasChildStates<DirectoryState>, IHasChildStates<FileState>, ICountableEntriesState
    {
        /// <summary>
        /// Subdirectory and file children are kept in separate collections, filled by the matching
        /// AddChildState overloads.
        /// </summary>
        private readonly ICollection<DirectoryState> _childStatesDirs = new StateCollection<DirectoryState>();
        private readonly ICollection<FileState> _childStatesFiles = new StateCollection<FileState>();
        private readonly String _path;
        private readonly CDirectoryPattern _directoryPattern;
        /// <summary>
        /// Milliseconds DeleteDirWithTimeout waits for a single directory removal before moving on.
        /// </summary>
        private const int DELETE_TIMEOUT = 2000;

        #region Properties
        
        /// <summary>
        /// Number of countable entries. Whole directory counts only as one entry.
        /// </summary>
        public long NumberOfCountableEntries
        {
            // Always 1, whatever the directory holds.
            get { return 1; }
        }
        public override long Size
        {
            // Always 0; the directory's own size is not measured here.
            get { return 0; }
        }

        public CDirectoryPattern DirectoryPattern { get { return _directoryPattern; } }
        public String Path
        {
            get { return this._path; }
        }
        public String ImageName
        {
            get { return this.GetImageName(); }
        }
        #endregion


        /// <summary>
        /// Use cases: When user selects directory manually (without pattern)
        /// </summary>
        /// <param name="disk">Disk that contains the directory</param>
        /// <param name="path">Path to the directory</param>
        /// <param name="directoryPattern">Directory md5 patterns that check this directory</param>
        public DirectoryState(DiskState disk, String path, DirectoryState parentDirectory, CDirectoryPattern directoryPattern)
            : base(disk, parentDirectory)
        {
            this._path = path;
            // ParentDirectory is the value the base constructor stored, so this adds the new state
            // to its parent's subdirectory list; without a parent it only hangs off the disk.
            if (parentDirectory != null)
            {
                this.ParentDirectory.AddChildState(this);
            }
            this._directoryPattern = directoryPattern;
        }

        /// <summary>
        /// Use cases: When user selects directory manually (without pattern)
        /// </summary>
        /// <param name="disk">Disk that contains the directory</param>
        /// <param name="path">Path to the directory</param>
        /// <param name="directoryPattern">Directory md5 patterns that check this directory</param>
        public DirectoryState(DiskState disk, String path, CDirectoryPattern directoryPattern)
            : base(disk, null)
        {
            this._path = path;
            this._directoryPattern = directoryPattern;
        }
        
        /// <summary>
        /// Stores the URI's string form as the path; Delete and GetName still prepend the drive
        /// letter to it.
        /// </summary>
        public DirectoryState(DiskState disk, Uri uri, CDirectoryPattern directoryPattern)
            : base(disk, null)
        {
            this._path = uri.ToString();
            this._directoryPattern = directoryPattern;
        }

        public void AddChildState(DirectoryState state)
        {
            this._childStatesDirs.Add(state);
        }

        public void RemoveChildState(DirectoryState state)
        {
            this._childStatesDirs.Remove(state);
        }

        public void AddChildState(FileState state)
        {
            this._childStatesFiles.Add(state);
        }

        public void RemoveChildState(FileState state)
        {
            this._childStatesFiles.Remove(state);
        }


        public override CPattern Pattern
        {
            get { return this.DirectoryPattern; }
        }

        /// <summary>
        /// Explicit implementations: clearing through an IHasChildStates&lt;FileState&gt; reference
        /// empties the file list, through the other interface the directory list.
        /// </summary>
        void IHasChildStates<FileState>.ClearChildStates()
        {
            this._childStatesFiles.Clear();
        }

        public override string GetSimpleName()
        {
            return this._path;
        }

        void IHasChildStates<DirectoryState>.ClearChildStates()
        {
            this._childStatesDirs.Clear();
        }


        /// <summary>
        /// Delete physical files
        /// </summary>
        /// <returns>False if can't be deleted because of any exception</returns>
        public override bool Delete()
        {
            // A prevented delete shows a message box and then throws, so callers see the exception
            // rather than a false result.
            if (this.DeletePrevented)
            {
                DeletePreventedException exception = new DeletePreventedException("Delete is prevented");
                System.Windows.Forms.MessageBox.Show(exception + exception.StackTrace, "Error");
                throw exception;
            }

            try
            {
                // Example: drive C with path \Temp\Cache gives C:\Temp\Cache; the leading
                // backslash is dropped so it is not doubled, and Temp\Cache gives the same result.
                string dsPath = this.Disk.DriveLetter + ":\\" + (this._path.StartsWith("\\") ? this._path.Substring(1) : this._path);

                if (Directory.Exists(dsPath)) // List all files and folders
                {
                    // keepNotEmptyDirs is true here, so no files are deleted; only directories
                    // without files are attempted, and the method returns true even when files
                    // keep the directory in place.
                    DirectoryState.RecursivelyDeleteFilesOrDirectories(dsPath, true);
                }

                return true;
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException("Cant delete directory.", e);
                // Any exception, including one escaping the recursive walk, is logged and reported
                // as false.
                return false;
            }
        }

        public override bool DeleteWithShredder(Shredder.Shredder.DeleteMethods deleteMethod, object syncLockForFileShredder)
        {
            // The shredding method and lock are ignored; directories go through the plain Delete,
            // including its DeletePrevented check.
            return this.Delete();
        }

        public override string GetName()
        {
            // Builds the same drive path as Delete, so CheckDataExists tests exactly the path
            // Delete would remove.
            return this.Disk.DriveLetter + ":\\" + (this._path.StartsWith("\\") ? this._path.Substring(1) : this._path);
        }

        

        /// <summary>
        /// Remove directory recursively
        /// </summary>
        /// <param name="dir"></param>
        private static void RecursivelyDeleteFilesOrDirectories(String dir, bool keepNotEmptyDirs = false)
        {
            // Starts a fresh visited set for each top-level call.
            RecursivelyDeleteFilesOrDirectories(dir, new HashSet<string>(), keepNotEmptyDirs);
        }

        private static void RecursivelyDeleteFilesOrDirectories(String dir, ICollection<string> alreadyVisitedDirs, bool keepNotEmptyDirs = false)
        {
            try
            {
                // Skips a path already seen in this walk; the default string set compares paths
                // exactly, including case.
                if (alreadyVisitedDirs.Contains(dir))
                {
                    return;
                }
                alreadyVisitedDirs.Add(dir);
                if (Directory.Exists(dir))
                {
                    // do not traverse reparse points
                    //  https://social.msdn.microsoft.com/Forums/vstudio/en-US/a5bab30b-b9d5-4ae0-871f-51b2f3ec7785
                    try
                    {
                        // Children are handled before the directory itself, so by the time it is
                        // checked its emptied subdirectories may already be gone.
                        foreach (var subdir in Directory.GetDirectories(dir))
                        {
                            try
                            {
                                var directoryInfo = new DirectoryInfo(subdir);
                                // Reparse points such as junctions are not entered, so the walk
                                // does not follow a link out of the tree.
                                if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) !=
                                FileAttributes.ReparsePoint)
                                {
                                    RecursivelyDeleteFilesOrDirectories(subdir, alreadyVisitedDirs, keepNotEmptyDirs);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one subdirectory is logged and the loop moves on to
                                // the next.
                                ActionPerformer.Log.LogInfo("(6) Can't read subdirs of " + subdir, e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches a failure of the listing itself, after which the files of this
                        // directory are still processed.
                        ActionPerformer.Log.LogException(e);
                    }

                    // Files in dir (if keepNotEmptyDirsOption then not)
                    var filesInDir = Directory.GetFiles(dir);
                    // The GetFiles call above sits outside the inner handlers, so an exception
                    // other than the four types caught below leaves the method. Files are deleted
                    // only when keepNotEmptyDirs is false.
                    if (!keepNotEmptyDirs && filesInDir.Length > 0)
                    {
                        foreach (var file in filesInDir)
                        {
                            try
                            {
                                FileState.DeleteFile(file);
                            }
                            catch (Exception e)
                            {
                                ActionPerformer.Log.LogException("Can't delete file " + file, e);
                            }
                        }

                        // Lists again after the deletions so the directory is removed only if
                        // every file actually went.
                        filesInDir = Directory.GetFiles(dir);
                    }
                    try
                    {
                        if (filesInDir.Length == 0)
                        {
                            // Directory.Delete in the helper is not recursive, so a directory
                            // still holding subdirectories fails there and is only logged.
                            DeleteDirWithTimeout(dir);
                        }
                    }
                    catch (Exception e)
                    {
                        ActionPerformer.Log.LogException("Can't delete directory " + dir, e);
                    }
                }
                else if (File.Exists(dir))
                {
                    // When the path names a file instead of a directory, the file is deleted
                    // directly.
                    FileState.DeleteFile(dir);

                }
            }
            catch (PathTooLongException e)
            {
                // Only these four exception types are absorbed here; others propagate to the
                // caller.
                ActionPerformer.Log.LogException(e);
            }
            catch (FileNotFoundException e)
            {
                ActionPerformer.Log.LogException(e);
            }
            catch (DirectoryNotFoundException e)
            {
                ActionPerformer.Log.LogException(e);
            }
            catch (UnauthorizedAccessException e)
            {
                ActionPerformer.Log.LogException(e);
            }
        }

        /// <summary>
        /// Runs the removal on a pool thread and waits up to DELETE_TIMEOUT; after a timeout it
        /// returns while the work item may still be running, and no result is reported either way.
        /// </summary>
        private static void DeleteDirWithTimeout(string path)
        {
            var ev = new AutoResetEvent(false);

            ThreadPool.QueueUserWorkItem(
                  delegate
                  {
                      try
                      {
                          // The existence check inside the worker lets an already removed
                          // directory pass quietly.
                          if (Directory.Exists(path))
                          {
                              Directory.Delete(path);
                          }
                      }
                      catch (Exception e)
                      {
                          ActionPerformer.Log.LogInfo("Directory " + path + "can't be deleted.", e);
                      }
                      finally
                      {
                          // Set in finally so the waiting thread is released even when
                          // Directory.Delete throws.
                          ev.Set();
                      }
                  }
            );

            ev.WaitOne(DELETE_TIMEOUT);
        }

        public override bool CheckDataExists()
        {
            // Checks the full drive path, built the same way Delete does.
            return _path != null && Directory.Exists(this.GetName());
        }

        public override bool IsBlacklisted(System.Collections.Generic.IDictionary<long, bool> ignoredPatternIds)
        {
            // A directory without a pattern is never blacklisted.
            return this.DirectoryPattern != null && this.DirectoryPattern.IsBlacklisted(ignoredPatternIds);
        }

        private String GetImageName()
        {
            // The image name comes from the directory pattern, null when there is none.
            if (this._directoryPattern == null)
            {
                return null;
            }
            return _directoryPattern.ImageName;
        }

        public static IEnumerable<DirectoryState> GetListSortedByPathLength(DirectoryState[] dsArray)
        {
            // Copies the array into a new list, so the caller's array keeps its order while the
            // copy is sorted.
            var list = new List<DirectoryState>();
            list.AddRange(dsArray);

            IComparer<DirectoryState> comparer = new DirectoryStatePathLengthComparer();
            list.Sort(comparer);

            return list;
        }
    }

    internal class DirectoryStatePathLengthComparer : IComparer<DirectoryState>
    {
        public int Compare(DirectoryState x, DirectoryState y)
        {
            // Longer paths sort first: x of length 12 and y of length 7 give -5, placing x ahead,
            // so a path that extends another comes before it. List.Sort is not stable, so equal
            // lengths have no fixed order.
            return (y.Path.Length - x.Path.Length);
        }
    }
}
