/*
 * Drives a static shredder library to delete files and turns its callbacks into DeletingData
 * events, one per file state, carrying a shared running counter. A run clears the library's file
 * list, sets the paths and delete method, starts it with FileDeleted and UpdProgress as callbacks,
 * then blocks on an AutoResetEvent. The event is set when every expected path has been reported or
 * when progress goes negative. After a multi-file run, paths still on disk get their events raised
 * from thread-pool work. All library use sits inside the caller-supplied lock, because the library
 * state is static and shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.EventArgs;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using Shredder;
using File = System.IO.File;

namespace ChuckCore.Perform.Shredder
{
    internal class FileShredder
    {
        private readonly global::Shredder.Shredder.DeleteMethods _deleteMethod;

        private readonly CGroup _filesGroup;
        private readonly CGroup _successGroup;
        private readonly CGroup _failedGroup;
        /// <summary>
        /// Shared by the library callbacks and the thread-pool work, so each increment is taken
        /// under _syncLock2.
        /// </summary>
        private int _filesCouner;
        private readonly int _statesToBeDeletedCount;
        /// <summary>
        /// Created anew for each run and set from either callback, which releases the waiting run
        /// method.
        /// </summary>
        private AutoResetEvent _are;

        /// <summary>
        /// Null for a single-file instance; FileDeleted relies on that to stop raising events.
        /// </summary>
        private readonly IDictionary<string, IList<IDeletableState>> _pathsToStatesMapping;
        private string _singleFileToDelete;

        public event EventHandler<FileStateEventArgs> DeletingData;

        private void InvokeDeletingData(FileStateEventArgs e)
        {
            EventHandler<FileStateEventArgs> handler = DeletingData;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private readonly object _syncLock = new object();
        private readonly object _syncLock2 = new object();
        /// <summary>
        /// Paths not yet reported by the library; the run is treated as done when it empties.
        /// </summary>
        private List<string> _filesDeletedChecklist = new List<string>();

        public FileShredder(IEnumerable<KeyValuePair<string, IList<IDeletableState>>> pathsToStatesMapping, object synclock, global::Shredder.Shredder.DeleteMethods deleteMethod, CGroup cGroup, CGroup successGroup, CGroup failedGroup, int statesToBeDeletedCount)
        {
            _deleteMethod = deleteMethod;
            _filesGroup = cGroup;
            _successGroup = successGroup;
            _failedGroup = failedGroup;
            _statesToBeDeletedCount = statesToBeDeletedCount;
            // Replaces the default lock so that every instance given the same object drives the
            // static library one run at a time.
            _syncLock = synclock;

            _pathsToStatesMapping = new Dictionary<string, IList<IDeletableState>>();

            // Keeps only FileState entries and merges repeated keys: {"a": [f1, s], "a": [f2]}
            // becomes "a": [f1, f2] when f1 and f2 are FileStates and s is not. A path with no
            // FileState gets no key, so it is neither deleted nor reported.
            foreach (var vk in pathsToStatesMapping)
            {
                foreach (var fileState in vk.Value.OfType<FileState>())
                {
                    if (_pathsToStatesMapping.ContainsKey(vk.Key))
                    {
                        _pathsToStatesMapping[vk.Key].Add(fileState);
                    }
                    else
                    {
                        _pathsToStatesMapping.Add(vk.Key, new List<IDeletableState>() { fileState });
                    }
                }
            }
        }

        //delete single file constructor
        private FileShredder(string path, object syncLock, global::Shredder.Shredder.DeleteMethods deleteMethod)
        {
            _singleFileToDelete = path;
            _syncLock = syncLock;
            _deleteMethod = deleteMethod;
        }

        /// <summary>
        /// Success is judged only by whether the file is still on disk afterwards, which covers
        /// both a failed delete and a wait that ran out.
        /// </summary>
        internal static bool DeleteSingleFile(string path, object syncLock, global::Shredder.Shredder.DeleteMethods deleteMethod)
        {
            FileShredder singleFileShredder = new FileShredder(path, syncLock, deleteMethod);
            singleFileShredder.DeleteFile();
            return !File.Exists(path);
        }

        private void DeleteFile()
        {
            lock (_syncLock)
            {
                global::Shredder.Shredder.ClearList();
                List<string> files = new List<string> { _singleFileToDelete };
                _filesDeletedChecklist = files;
                global::Shredder.Shredder.Files = files;
                global::Shredder.Shredder.SetMethod(_deleteMethod, 0, 1, 1);

                _are = new AutoResetEvent(false);
                global::Shredder.Shredder.StartShredder(FileDeleted, UpdProgress);
                // Waits at most 15 seconds, unlike DeleteFiles, which waits with no limit.
                _are.WaitOne(15000);
            }
        }

        internal void DeleteFiles()
        {
            lock (_syncLock)
            {
                global::Shredder.Shredder.ClearList();
                // The list handed to the library and the checklist are separate copies, because
                // FileDeleted removes entries from the checklist as paths are reported.
                List<string> files = new List<string>(_pathsToStatesMapping.Keys);
                _filesDeletedChecklist = new List<string>(_pathsToStatesMapping.Keys);
                global::Shredder.Shredder.Files = files;
                global::Shredder.Shredder.SetMethod(_deleteMethod, 0, 1, 1);

                _are = new AutoResetEvent(false);
                global::Shredder.Shredder.StartShredder(FileDeleted, UpdProgress);
                _are.WaitOne();
                CheckForNotDeletedFiles();
            }
        }

        private void CheckForNotDeletedFiles()
        {
            // Runs after the wait; each path that still exists has its states reported from
            // thread-pool work, without the trailing flag that FileDeleted passes.
            foreach (var pair1 in from pair in _pathsToStatesMapping let fi = new System.IO.FileInfo(pair.Key) where fi.Exists select pair)
            {
                KeyValuePair<string, IList<IDeletableState>> pair = pair1;
                ThreadPool.QueueUserWorkItem(state =>
                                                 {
                    lock (_syncLock2)
                    {
                        _filesCouner++;
                    }

                    foreach (IDeletableState deletableState in pair.Value)
                                                     {
                        FileStateEventArgs arg = new FileStateEventArgs(_pathsToStatesMapping, deletableState, _filesCouner,
                                                                        _filesGroup, _successGroup, _failedGroup,
                                                                        _statesToBeDeletedCount);

                        InvokeDeletingData(arg);
                    }
                });
            }
        }

        /// <summary>
        /// A negative progress value ends the wait and returns false; every other value returns
        /// true.
        /// </summary>
        private bool UpdProgress(int dwprogress)
        {
            try
            {
                if (dwprogress < 0)
                {
                    _are.Set();
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// For a single file: the path is reported, the checklist empties, the event is set, and
        /// since the mapping is null the method returns false. For a multi-file run, the last
        /// expected path also returns false, after raising that path's events.
        /// </summary>
        private bool FileDeleted(string sfilepath)
        {
            try
            {
                bool res = true;

                Console.WriteLine("Deleting: " + sfilepath);

                if (_filesDeletedChecklist.Contains(sfilepath))
                {
                    _filesDeletedChecklist.Remove(sfilepath);

                    if (_filesDeletedChecklist.Count == 0)
                    {
                        _are.Set();
                        res = false;
                    }
                }

                if (_pathsToStatesMapping == null)
                {
                    return false;
                }

                // Reported paths not in the mapping raise no events and return true.
                if (!_pathsToStatesMapping.ContainsKey(sfilepath))
                {
                    return true;
                }

                foreach (IDeletableState state in _pathsToStatesMapping[sfilepath])
                {
                    lock (_syncLock2)
                    {
                        _filesCouner++;
                    }
                    FileStateEventArgs arg = new FileStateEventArgs(_pathsToStatesMapping, state, _filesCouner, _filesGroup, _successGroup, _failedGroup, _statesToBeDeletedCount, true);
                    InvokeDeletingData(arg);
                }
                return res;
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException(e);
                return false;
            }
        }
    }
}
