/*
 * Wraps a native file-shredding library behind one static class, routing every call to the 32-bit
 * or 64-bit import class according to Environment.Is64BitProcess. Callers queue paths with AddFile
 * or the Files setter, choose an algorithm with SetMethod, then run Delete or StartShredder. The
 * native side calls back into FileDeletedCallback and ProgressChangedCallback, which fill
 * FilesDeleted, update ShredderProgress and raise the public events. SyncLock serialises every
 * call into the native library, and a negative progress value releases a blocking wait through
 * _AreShredder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

namespace Shredder
{
    public static class Shredder
    {
        public delegate void ShredderFileEventDelegate(string filePath);

        public delegate void ShredderProgressDelegate();

        /// <summary>
        /// Native code receives this as a function pointer; the path arrives as a UTF-16 string and
        /// the Boolean return marshals as a 4-byte BOOL.
        /// </summary>
        public delegate Boolean DeleteFileCallback([MarshalAs(UnmanagedType.LPWStr)] String sFilePath);

        public delegate Boolean UpdateProgressCallback(Int32 dwProgress);
        
        /// <summary>
        /// Passed to the native SetMethod as a 32-bit integer; FAST is 1 and each later member is
        /// one more, so NORMAL is 8.
        /// </summary>
        public enum DeleteMethods
        {
            FAST = 1,
            GOST,
            DO_D_E,
            BRUCE_SCHNEIDER,
            VSITR,
            DO_D_ECE,
            PETER_GUTMANN,
            NORMAL
        }

        /// <summary>
        /// Rebuilt for each run: StartShredder clears it and FileDeletedCallback appends each
        /// non-empty path the native side reports.
        /// </summary>
        public static List<String> FilesDeleted = new List<String>();

        private static readonly Object SyncLock = new Object();

        private static List<String> _Files = new List<String>();

        private static readonly Object FilesSyncLock = new Object();

        public static List<String> Files
        {
            // The lock covers only reading the reference; callers get the live list object, not a
            // copy.
            get
            {
                lock (FilesSyncLock)
                {
                    return _Files;
                }
            }
            set
            {
                lock (FilesSyncLock)
                {
                    // The setter only adds each path through AddFile and never calls ClearList
                    // first; each AddFile takes SyncLock while FilesSyncLock is held.
                    _Files = value;
                    foreach (String s in _Files)
                    {
                        AddFile(s);
                    }
                }
            }
        }

        public static DeleteMethods DeleteMethod { get; private set; }

        public static Int32 ShredderProgress { get; private set; }

        public static event ShredderFileEventDelegate FileDeleted;

        public static event ShredderFileEventDelegate FileNotDeleted;

        public static event ShredderProgressDelegate ProgressChanged;

        public static void InvokeFileDeleted(string fileName)
        {
            // Copying to a local keeps an unsubscribe on another thread, between the null check
            // and the call, from leaving a null handler.
            ShredderFileEventDelegate handler = FileDeleted;
            if (handler != null) handler(fileName);
        }

        public static void InvokeFileNotDeleted(string fileName)
        {
            ShredderFileEventDelegate handler = FileNotDeleted;
            if (handler != null) handler(fileName);
        }

        public static void InvokeProgressChanged(int progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged();
            }
        }

        public static void AddFile(String sFilePath)
        {
            lock (SyncLock)
            {
                // Process bitness decides which DLL is called; every wrapper below makes the same
                // choice.
                if (Environment.Is64BitProcess)
                {
                    ShredderFilesApix64.AddFile(sFilePath);
                }
                else
                {
                    ShredderFilesApi.AddFile(sFilePath);
                }
            }
        }

        public static void ClearList()
        {
            lock (SyncLock)
            {
                if (Environment.Is64BitProcess)
                {
                    ShredderFilesApix64.ClearList();
                }
                else
                {
                    ShredderFilesApi.ClearList();
                }
            }
        }

        public static void SetMethod(DeleteMethods iAlgorithm, Byte data, Byte finalData, UInt16 rewrite)
        {
            lock (SyncLock)
            {
                if (Environment.Is64BitProcess)
                {
                    ShredderFilesApix64.SetMethod(iAlgorithm, data, finalData, rewrite);
                }
                else
                {
                    ShredderFilesApi.SetMethod(iAlgorithm, data, finalData, rewrite);
                }
            }
        }

        /// <summary>
        /// With waitAre set, a fresh event is created before the run starts and, if it starts, the call blocks
        /// until the progress callback reports a negative value. SyncLock stays held for the whole
        /// wait, so StopShredder and Abort block until the run ends.
        /// </summary>
        public static Boolean StartShredder(DeleteFileCallback pIDeleteCallback, UpdateProgressCallback pProgressCallback, Boolean waitAre = false)
        {
            lock (SyncLock)
            {
                // Reset before the run so readers don't see the previous run's final value;
                // FilesDeleted is cleared for the same reason.
                ShredderProgress = 0;
                if (waitAre)
                {
                    _AreShredder = new AutoResetEvent(false);
                }
                FilesDeleted.Clear();
                // The import class pins both callbacks for the run, so native code can keep
                // calling them after this call returns.
                Boolean result = Environment.Is64BitProcess ? ShredderFilesApix64.StartShredder(pIDeleteCallback, pProgressCallback) : ShredderFilesApi.StartShredder(pIDeleteCallback, pProgressCallback);
                if (waitAre && result)
                {
                    _AreShredder.WaitOne();
                }
                return result;
            }
        }

        public static Boolean StopShredder()
        {
            lock (SyncLock)
            {
                return Environment.Is64BitProcess ? ShredderFilesApix64.StopShredder() : ShredderFilesApi.StopShredder();
            }
        }

        public static void Delete(Boolean waitForShredderToFinish = false)
        {
            // Binds the run to this class's own callbacks, so results land in FilesDeleted,
            // ShredderProgress and the events.
            StartShredder(FileDeletedCallback, ProgressChangedCallback, waitForShredderToFinish);
        }

        /// <summary>
        /// Replaced by StartShredder when waiting is requested and Set by ProgressChangedCallback
        /// on a negative progress value.
        /// </summary>
        private static AutoResetEvent _AreShredder = new AutoResetEvent(false);

        private static bool ProgressChangedCallback(Int32 dwprogress)
        {
            InvokeProgressChanged(dwprogress);
            // Negative progress marks the end: it releases a waiting StartShredder and returns
            // false, leaving ShredderProgress at its last non-negative value. Example: reports of
            // 40, 100 and -1 leave ShredderProgress at 100 and unblock the wait on -1.
            // ProgressChanged is raised for every report, including the negative one.
            if (dwprogress < 0)
            {
                _AreShredder.Set();
                return false;
            }
            ShredderProgress = dwprogress;
            return true;
        }

        private static bool FileDeletedCallback(String sfilepath)
        {
            // Null or empty paths are not recorded, but FileDeleted is still raised with them, and
            // true goes back to the native caller every time.
            if (!String.IsNullOrEmpty(sfilepath))
            {
                FilesDeleted.Add(sfilepath);
            }
            InvokeFileDeleted(sfilepath);

            return true;
        }

        public static void Abort()
        {
            // Same as StopShredder, with its result discarded.
            StopShredder();
        }

    }
}
