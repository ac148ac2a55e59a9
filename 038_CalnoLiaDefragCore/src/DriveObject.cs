/*
 * Describes one volume and builds its file and free-space maps for defragmenting. The constructor
 * reads the cluster size and volume size through DefragmentDrive, then times a 1 MiB write and
 * read on the drive. CreateListOfFilenamesOnDrive must complete first, collecting every file path
 * through FileSearcher; GetVolumeFreeAndFileClusters then fills the public free-cluster list and
 * the per-file extent list. The private cancel flag is passed by reference into those scans, so
 * cancelAll stops them midway, and resetCancel must be called before a rerun. Progress from both
 * steps goes out through the fileAddedAction event.
 */
namespace CalnoLia.DefragCore
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using AbLog;
    using Win32_API;

    public class DriveObject
    {
        /// <summary>
        /// Progress callback: the path just reached, how many items are done and the total; the
        /// FileSearcher fallback walk passes -1 for both counts.
        /// </summary>
        public delegate void FileAddedAction(string filePath, int curcount, int count);

        /// <summary>
        /// Static, so it is shared by every DriveObject, and only one instance at a time can
        /// rebuild its fileClusters list while holding it.
        /// </summary>
        public static readonly object fileslock = new object();

        public DriveInfo di;

        private string _driveLetter;

        private string _volumeName;

        private string _filesystem;

        private long _totalSize;

        private decimal _availableSize;

        private long _volumeSize;

        /// <summary>
        /// Passed by reference into the scanners and bitmap readers, so setting it from another
        /// thread through cancelAll stops work already in progress.
        /// </summary>
        private bool cancel;

        private int _driveObjectIndex;

        private long _clusterSize;

        private long _numberOfClusters;

        private string[] filenamesOnDrive;

        /// <summary>
        /// Set only when a scan finishes without cancellation; once true,
        /// CreateListOfFilenamesOnDrive returns at once and GetVolumeFreeAndFileClusters is allowed
        /// to run.
        /// </summary>
        private bool filenamesCreated;

        /// <summary>
        /// Set after a full, uncancelled extent pass; while true, GetVolumeFreeAndFileClusters does
        /// nothing, so it must be cleared to force a rebuild.
        /// </summary>
        public bool fileClustersCreated;

        /// <summary>
        /// Filled from getIOTime in the constructor; all three stay zero when the measurement
        /// fails.
        /// </summary>
        public TimeSpan writeTime;

        public TimeSpan readTime;

        public TimeSpan readWriteTime;

        /// <summary>
        /// Starts as UNSURE; nothing in this class changes it.
        /// </summary>
        public HddDeterminedType determinedType = HddDeterminedType.UNSURE;

        /// <summary>
        /// One entry per file that has at least one extent and a non-blank name, in the order the
        /// file list was walked.
        /// </summary>
        public LinkedList<FileClusters> fileClusters = new LinkedList<FileClusters>();

        public List<VolumeFreeClusters> volumeFreeClusters = new List<VolumeFreeClusters>();

        /// <summary>
        /// The cluster size is read before the volume size, and both calls can set _volumeSize
        /// through their ref argument. The cluster count is total size over cluster size, e.g.
        /// 1,073,741,824 / 4096 = 262,144. Each construction also writes and reads a scratch file
        /// on the drive.
        /// </summary>
        public DriveObject(int count, string driveLetter, string filesystem, long totalSize,
                           long availableSize, string volumeName, bool isSsd)
        {
            IsSsd = isSsd;
            _driveLetter = driveLetter;
            _filesystem = filesystem;
            _availableSize = availableSize;
            _totalSize = totalSize;
            _volumeName = volumeName;
            _driveObjectIndex = count;
            _clusterSize = GetClusterSize();
            getVolumeSize();
            _numberOfClusters = totalSize/clusterSize;
            // Only a list with exactly two entries, write then read, is used; the empty list from
            // a failed measurement leaves the timings at zero.
            var times = getIOTime(driveLetter);
            if (times != null && times.Count == 2)
            {
                writeTime = times[0];
                readTime = times[1];
                readWriteTime = writeTime.Add(readTime);
            }
        }

        /// <summary>
        /// Reads the label and root name from the public DriveInfo field, which must be set before
        /// this is called, and appends the determined type in parentheses.
        /// </summary>
        public override string ToString()
        {
            return di.VolumeLabel + " " + di.Name + " (" + determinedType.ToString() + ")";
        }

        /// <summary>
        /// Empties both lists when the object is finalized.
        /// </summary>
        ~DriveObject()
        {
            fileClusters.Clear();
            volumeFreeClusters.Clear();
        }

        public string driveLetter
        {
            get { return _driveLetter; }
        }

        public string volumeName
        {
            get { return _volumeName; }
        }

        public string filesystem
        {
            get { return _filesystem; }
        }

        public long totalSize
        {
            get { return _totalSize; }
        }

        public decimal availableSize
        {
            get { return _availableSize; }
        }

        public long volumeSize
        {
            get { return _volumeSize; }
        }

        public void cancelAll()
        {
            cancel = true;
        }

        public void resetCancel()
        {
            cancel = false;
        }

        public int driveObjectIndex
        {
            get { return _driveObjectIndex; }
        }

        public long clusterSize
        {
            get { return _clusterSize; }
        }

        public long numberOfClusters
        {
            get { return _numberOfClusters; }
        }

        public bool IsSsd { get; private set; }


        /// <summary>
        /// Calls the bitmap reader only for its effect on _volumeSize through the ref argument; the
        /// returned list is discarded.
        /// </summary>
        public void getVolumeSize()
        {
            var dd = new DefragmentDrive();
            dd.GetVolumeBitmap(driveLetter, ref _volumeSize, ref cancel);
        }


        /// <summary>
        /// Returns the cluster size reported for the drive letter; _volumeSize is passed by
        /// reference, so this call may set it too.
        /// </summary>
        public long GetClusterSize()
        {
            var dd = new DefragmentDrive();
            return dd.GetDiskStandardClusterSize(driveLetter, ref _volumeSize);
        }

        public event FileAddedAction fileAddedAction;

        /// <summary>
        /// Forwards FileSearcher progress to this object's subscribers and does nothing when none
        /// are attached.
        /// </summary>
        private void addedFile(string filePath, int curcount, int count)
        {
            if (fileAddedAction != null)
            {
                fileAddedAction(filePath, curcount, count);
            }
        }

        /// <summary>
        /// Collects every file path below the drive root. A cancelled scan leaves filenamesCreated
        /// false, so the call can be repeated after resetCancel.
        /// </summary>
        public void CreateListOfFilenamesOnDrive()
        {
            if (cancel)
            {
                return;
            }

            if (filenamesCreated)
            {
                return;
            }

            // Enabled stays true here; the fallback walk in FileSearcher ends early, keeping what
            // it found, only if this switch is turned off.
            var bRunningObject = new BooleanSwitch("bRunningObject", "Object instance of brunning") {Enabled = true};

            if (cancel)
            {
                return;
            }
            // The searcher's event is static, so the handler is attached just for this scan and
            // detached right after it.
            FileSearcher.fileAddedAction += addedFile;
            LinkedList<string> files = FileSearcher.GetFiles(new DirectoryInfo(string.Format("{0}\\", driveLetter)), "*.*", SearchOption.AllDirectories, bRunningObject,
                                              ref cancel);
            FileSearcher.fileAddedAction -= addedFile;

            // GetFiles returns null when cancelled, so this check must come before any use of
            // files.
            if (cancel)
            {
                return;
            }

            filenamesOnDrive = new string[files.Count];

            filenamesOnDrive = files.ToArray();
            filenamesCreated = true;
        }

        /// <summary>
        /// Requires CreateListOfFilenamesOnDrive to have completed. Otherwise, or when the lists
        /// are already built or cancel is set, it returns without changing anything.
        /// </summary>
        public void GetVolumeFreeAndFileClusters()
        {

            if(fileClustersCreated)
            {
                return;
            }

            if(!filenamesCreated)
            {
                return;
            }

            if(cancel)
            {
                return;
            }

            var dd = new DefragmentDrive();
            // The ref argument writes into this local, leaving _totalSize unchanged.
            long u = totalSize;
            try
            {
                // A failure reading the bitmap is ignored: the previous free-cluster list is kept
                // and the file pass still runs.
                volumeFreeClusters = dd.GetVolumeBitmap(driveLetter, ref u, ref cancel);
            }
            catch (Exception)
            {
            }

            if (filenamesOnDrive == null) return;

            // fileClusters is cleared and refilled under the shared lock. A cancel inside the loop
            // returns with the list partly filled and fileClustersCreated still false.
            lock (fileslock)
            {
                var x = 0;
                var itr = 0;
                    fileClusters.Clear();
                    foreach (var f in filenamesOnDrive)
                    {

                        if(cancel)
                        {
                            return;
                        }

                        // A file whose extents cannot be read is skipped, and itr still advances
                        // below.
                        try
                        {
                            FileClusters fc = dd.GetFileBitmap(f, ref cancel);
                            // Files with no extents or a blank name are not kept.
                            if (fc.ExtentsCount > 0 && !string.IsNullOrWhiteSpace(fc.FileName))
                            {
                                fileClusters.AddLast(fc);

                                // Progress counts kept files only. x is tested before it grows, so
                                // the first report comes at the 102nd kept file and then every 101
                                // kept files.
                                if (x > 100)
                                {
                                    if (fileAddedAction != null)
                                    {
                                        // itr counts every path tried, including failed or dropped
                                        // ones, so curcount against the list length shows how far
                                        // the walk has got.
                                        fileAddedAction(fc.FileName, itr, filenamesOnDrive.Length);
                                    }
                                    x = 0;
                                }
                                x++;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        itr++;
                    }

                fileClustersCreated = true;
            }
        }


        /// <summary>
        /// Times a write-through write of 1 MiB to a scratch file in the drive root, then a
        /// sequential read of it. It returns the write and read spans in that order, or an empty
        /// list after logging any failure.
        /// </summary>
        public List<TimeSpan> getIOTime(string path)
        {
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            path += "garbadgeTmp.dat";

            var ret= new List<TimeSpan>();
            Random r = new Random();
            try
            {
                
                // 1024 rows of 1024 random bytes, each 0 to 253 because Next's upper bound is
                // exclusive: 1,048,576 bytes in all.
                byte[][] buf = new byte[1024][];

                for (int i = 0; i < 1024; i++)
                {
                    buf[i] = new byte[1024];
                    for (int j = 0; j < 1024; j++)
                    {
                        buf[i][j] = (byte)r.Next(0, 254);
                    }
                }

                // The write timer starts before the first try, so failed tries and their 3-second
                // waits count toward the write time.
                var start = DateTime.Now;
                bool retry;
                int tries = 0;

                FileStream f = null;
                // Up to three tries. A failure while opening or writing waits three seconds and
                // starts over, and FileMode.Create truncates the file on each try.
                do
                {
                    retry = false;
                    try
                    {
                        f = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 1024,
                                                  FileOptions.WriteThrough);

                        for (int i = 0; i < 1024; i++)
                        {
                            f.Write(buf[i], 0, 1024);
                        }
                    }
                    catch (Exception)
                    {
                        retry = true;
                        Thread.Sleep(3000);
                    }
                    finally
                    {
                        // Guarded separately because f is still null when the first open throws,
                        // and calling Close on null would throw.
                        try
                        {
                            f.Close();
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            f.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    tries++;
                } while ((retry) && (tries < 3));


                var stop = DateTime.Now;
                var elapsedWrite = new TimeSpan(stop.Ticks - start.Ticks);


                start = DateTime.Now;
                // Any exception from here on reaches the outer catch, which logs it and returns
                // the empty list.
                f = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None, 1024,
                                          FileOptions.WriteThrough);
                var readBuf = new byte[1024];
                // Reads in 1024-byte chunks until Read returns 0 at end of file; the data read
                // back is not checked.
                while ((f.Read(readBuf, 0, readBuf.Length) != 0))
                {
                }
                f.Close();
                f.Dispose();
                stop = DateTime.Now;
                var elapsedRead = new TimeSpan(stop.Ticks - start.Ticks);
                File.Delete(path);
                ret.Add(elapsedWrite);
                ret.Add(elapsedRead);
            }
            catch (Exception ex)
            {
                Log.Instance.Error("Couldnt get disk io time", ex);
            }

            return ret;
        }

        #region HddDeterminedType enum

        /// <summary>
        /// Storage type of the drive, with fixed values 0 to 3.
        /// </summary>
        public enum HddDeterminedType
        {
            SSD = 0,
            NON_SSD = 1,
            PROBABLY_USB = 2,
            UNSURE = 3
        }

        #endregion
    }
}
