/*
 * Represents a single file on a disk, given either as a FileInfo or, for entries that are not
 * plain files, as a URI. Construction registers it with its disk and, when present, its parent
 * directory. Size is read lazily from the file once and cached, unless a FileContentState sets it
 * first through FileContentSize. Deletion clears file attributes and runs the delete on a pool
 * thread with a two second wait, then checks whether the file is gone. URI entries go through a
 * separate path, and shredding is handed to FileShredder.
 */
using System;
using System.IO;
using System.Threading;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;

namespace ChuckCore.Model
{
    /// <summary>
    /// Describes the state (generated result) of cleaning file by ChuckChrome
    /// </summary>
    public class FileState : DiskDataState, ICountableEntriesState
    {
        #region Properties
        /// <summary>
        /// Starts at 1; a FileContentState sets it to 0 when it takes over counting.
        /// </summary>
        public long NumberOfCountableEntries{ get; internal set;}
        public override long Size
        {
            get 
            {
                // Read once: after the first access _sizeIsUnclean is false and the cached value
                // is returned even if the file changes.
                if (this._sizeIsUnclean)
                {
                    try
                    {
                        // A missing file gives 0. For a URI state _file is null, the access
                        // throws, and the handler below also yields 0.
                        this._size = this._file.Exists ? this._file.Length : 0;
                    }
                    catch (Exception e)
                    {
                        if (ActionPerformer.Log != null)
                        {
                            if (_file != null && _file.FullName != null)
                            {
                                ActionPerformer.Log.LogInfo("Can't read files size" + _file.FullName, e);
                            }
                            else
                            {
                                ActionPerformer.Log.LogInfo("Can't read files size", e); 
                            }
                        }
                        this._size = 0;
                    }
                    finally
                    {
                        // Cleared in finally so a failing read is not retried on later calls.
                        this._sizeIsUnclean = false; 
                    }
                }

                return this._size; 
            }
        }
        /// <summary>
        /// True only for the URI constructor; the FileInfo constructor leaves _uri null.
        /// </summary>
        public bool IsUriState { get { return this._uri != null; } }

        public string FileName
        {
            get { return this.GetName(); }
        }

        public CFilePattern FilePattern
        {
            get { return this._filePattern; }
        }
        public String ImageName { get { return this.GetImageName(); } }
        #endregion

        #region Private members
        private readonly CFilePattern _filePattern;
        private readonly FileInfo _file;
        private long _size;
        private readonly Uri _uri;
        private long _fileContentSize;
        private bool _sizeIsUnclean = true;
        private string _fileOverrideName;

        private const int DELETE_TIMEOUT = 2000;
        #endregion

        #region Lifecycle

        /// <summary>
        /// Leaves _file null, so Delete goes through DeleteByUri and name lookups fall back to the
        /// URI.
        /// </summary>
        public FileState(Uri uri, DiskState disk, DirectoryState parentDirectory, CFilePattern filePattern, bool deletePrevented)
            : base(disk, parentDirectory)
        {
            this.DeletePrevented = deletePrevented;

            if (this.ParentDirectory != null)
            {
                this.ParentDirectory.AddChildState(this);
            }
            this._filePattern = filePattern;
            this._uri = uri;
            this._size = 0;
            this._sizeIsUnclean = true;
            NumberOfCountableEntries = 1;
        }

        public FileState(FileInfo file, DiskState disk, DirectoryState parentDirectory, CFilePattern filePattern, bool deletePrevented)
            : base(disk, parentDirectory)
        {
            if (this.ParentDirectory != null)
            {
                this.ParentDirectory.AddChildState(this);
            }
            this._filePattern = filePattern;
            this._file = file;
            this.DeletePrevented = deletePrevented;
            NumberOfCountableEntries = 1;
            
        }
        #endregion

        #region  Delete
        public override bool Delete()
        {
            // A prevented delete shows a message box and throws instead of returning false.
            if (this.DeletePrevented)
            {
                Exception exception = new ErrorHandling.DeletePreventedException("Delete is prevented");
                System.Windows.Forms.MessageBox.Show(exception + exception.StackTrace, "Error");
                throw exception;
            }

            // URI-only states do not touch the disk here; their result comes from DeleteByUri.
            if (this._file == null && this._uri != null) // supports delete only for some index.dat entries in history
            {
                return this.DeleteByUri();
            }

            try
            {
                if (_file != null)
                {
                    // A file that is already gone counts as deleted.
                    if (!File.Exists(this._file.FullName))
                    {
                        return true;
                    }
                    FileState.DeleteFile(_file);
                    // DeleteFile swallows its own errors, so the result is decided by checking the
                    // disk again afterwards.
                    return !File.Exists(this._file.FullName);
                }
                return true;
            }
            catch (Exception exception)
            {
                ActionPerformer.Log.LogInfo("Can't delete file " + this._file.FullName, exception);
                return false;
            }
        }

        public override bool DeleteWithShredder(Shredder.Shredder.DeleteMethods deleteMethod, object syncLockForFileShredder)
        {
            if (this.DeletePrevented)
            {
                Exception exception = new ErrorHandling.DeletePreventedException("Delete is prevented");
                System.Windows.Forms.MessageBox.Show(exception + exception.StackTrace, "Error");
                throw exception;
            }

            try
            {
                // Needs a FileInfo: for a URI state _file is null, and the resulting exception is
                // logged and reported as false. Otherwise the result is whatever FileShredder
                // reports.
                return ChuckCore.Perform.Shredder.FileShredder.DeleteSingleFile(this._file.FullName, syncLockForFileShredder, deleteMethod);
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException(e);
                return false;
            }
        }

        private bool DeleteByUri()
        {
            // Both sides are lowercased, so the match on the URI text ignores case; any other URI
            // returns false without action.
            string urlhistoryfilepathpattern = "Index.dat URL History Entry".ToLowerInvariant();
            var path = this._uri.ToString().ToLowerInvariant();
            if (path.Contains(urlhistoryfilepathpattern))
            {
                try
                {
                    // ClearEntrieList takes no argument, so nothing about this particular entry is
                    // passed to it.
                    AbDriveScan.UrlHistoryWrapperClass.ClearEntrieList();
                }
                catch (Exception e)
                {
                    ActionPerformer.Log.LogException(e);
                    return false;
                }
                return true;
            }

            return false;
        }
        #endregion

        public override string GetName()
        {
            // Full path for file states, URI text otherwise.
            return _file == null ? _uri.ToString() : _file.FullName;
        }

        /// <summary>
        /// Never throws: write protection is cleared, the delete runs with a timeout, and success
        /// or failure is only logged by checking the path afterwards.
        /// </summary>
        private static void DeleteFile(FileInfo file)
        {
            try
            {
                string path = file.FullName;
                ActionPerformer.Log.LogInfo("Deleting file " + path);

                RemoveFileWriteProtection(path);

                DeleteWithTimeout(file, DELETE_TIMEOUT);

                if (File.Exists(file.FullName))
                {
                   ActionPerformer.Log.LogErrorMessage("Deleting file " + path + "failed.");
                }
                else
                {
                    ActionPerformer.Log.LogInfo("File " + path + " deleted.");
                }
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException("Error while deleting file", e);
            }
        }

        /// <summary>
        /// Waits up to ms on the event; after a timeout the method returns while file.Delete may
        /// still be running on the pool thread.
        /// </summary>
        private static void DeleteWithTimeout(FileInfo file, int ms)
        {
            var ev = new AutoResetEvent(false);

            ThreadPool.QueueUserWorkItem(
                  delegate
                      {
                          try
                          {
                              file.Delete();
                          }
                          catch (Exception e)
                          {
                              ActionPerformer.Log.LogInfo("File " + file.FullName + "cant be deleted.", e);
                          }
                          finally
                          {
                              // Set in finally so the waiter is released even when the delete
                              // throws.
                              ev.Set();
                          }
                      }
            );

            ev.WaitOne(ms);
        }
        
        /// <summary>
        /// String-path twin of the FileInfo overload, used by DirectoryState's recursive delete; it
        /// builds the FileInfo after clearing attributes.
        /// </summary>
        internal static void DeleteFile(string filePath)
        {
            try
            {
                ActionPerformer.Log.LogInfo("Deleting file " + filePath);

                RemoveFileWriteProtection(filePath);

                var file = new FileInfo(filePath);
                DeleteWithTimeout(file, DELETE_TIMEOUT);

                if (File.Exists(file.FullName))
                {
                    ActionPerformer.Log.LogErrorMessage("Deleting file " + filePath + "failed.");
                }
                else
                {
                    ActionPerformer.Log.LogInfo("File " + filePath + " deleted.");
                }
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException("Error while deleting file", e);
            }
        }

        /// <summary>
        /// Remove all possible file write protection 
        /// </summary>
        /// <param name="path">File path</param>
        private static void RemoveFileWriteProtection(string path)
        {
            try
            {
                // Setting FileAttributes.Normal clears read-only, hidden and system flags; a
                // failure is only logged and the delete is still attempted.
                File.SetAttributes(path, FileAttributes.Normal);
            }
            catch (UnauthorizedAccessException e)
            {
                ActionPerformer.Log.LogInfo("Can't remove write protection from " + path, e);
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException("Can't remove write protection from " + path, e);
            }
        }

        #region DiskDataState abstract member implementations
        public override bool CheckDataExists()
        {
            // URI states always report false.
            return this._file != null && File.Exists(this._file.FullName);
        }
        #endregion
        
        #region AbstractState member implementations
        private String GetImageName()
        {
            // Files take the image name of their parent directory's pattern; without a parent
            // there is none.
            if (this.ParentDirectory == null)
            {
                return null;
            }
            return this.ParentDirectory.ImageName;
        }

        public override CPattern Pattern
        {
            get { return   FilePattern;           }
        }

        /// <summary>
        /// FileInfoObject - is available metod to get file (which means detached file from the <see cref="FileState"/> like special reprezentation
        /// </summary>
        public FileInfo FileInfoObject
        {
            // Null for URI states.
            get { return _file; }
        }

        
        /// <summary>
        /// FileContentSize - according the previous state the method also update internal state of the size.
        /// </summary>
        public long FileContentSize
        {
            get {return this._fileContentSize;}
            set 
            {
                // Setting the content size also overwrites the cached Size and marks it clean, so
                // the file's length on disk is no longer read.
                this._size = this._fileContentSize = value;
                this._sizeIsUnclean = false;
            }
        }
        public bool IsFileContentPatternExisting { get; set; }
        
        public string FileOverrideName
        {
            // The getter returns GetSimpleName, so it gives the path or URI when no override has
            // been set.
            get { return this.GetSimpleName();}
            internal set { _fileOverrideName = value; }
        }

        public override string GetSimpleName()
        {
            // An override, set from a content pattern, takes precedence over path and URI.
            if (!string.IsNullOrEmpty(this._fileOverrideName))
            {
                return this._fileOverrideName;
            }
            if (_file == null) 
            {
                return _uri.ToString();
            }
            // Path.Combine with a single element returns it unchanged, so this is the full path.
            return Path.Combine(new[] { _file.FullName });
        }


        public override bool IsBlacklisted(System.Collections.Generic.IDictionary<long, bool> ignoredPatternIds)
        {
            // FilePattern must not be null here.
            return this.FilePattern.IsBlacklisted(ignoredPatternIds);
        }
        #endregion
    }
}
