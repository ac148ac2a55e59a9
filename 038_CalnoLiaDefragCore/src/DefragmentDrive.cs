/*
 * Reads cluster layout from Windows through DeviceIoControl in two ways. For one file it reads the
 * extents, which map virtual cluster runs to logical cluster numbers. For a whole volume it reads
 * the allocation bitmap and turns it into a list of free-cluster runs. Both readers call
 * InvokeDeviceIOControl in a loop, pass the start position taken from the previous chunk, repeat
 * while the last error is 234, and free each buffer it returns. ProcessBitmap keeps LCN,
 * nClustersFree and clusterFreeCount in fields, so a free run crossing a chunk boundary continues
 * into the next chunk, and reading two volumes interleaved on one instance would mix their runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Win32_API;
using AbLog;

namespace CalnoLia.DefragCore
{
    class DefragmentDrive
    {
        /// <summary>
        /// Length of the free run being collected, and the LCN cursor, which stays at that run's
        /// start while the run is pending. Both carry over between ProcessBitmap calls.
        /// </summary>
        private int nClustersFree;
        private int LCN;
        /// <summary>
        /// Opens the volume as a device path, e.g. "C:" becomes \\.\C:; callers treat a handle of 0
        /// or -1 as failure.
        /// </summary>
        private IntPtr OpenVolume(string volumeName)
        {
            IntPtr num = Win32_API.Win32.CreateFile("\\\\.\\" + volumeName, 2147483648u, 3u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);
            return num;
        }
        /// <summary>
        /// Returns default (null FileName, no extents) when cancelled before or during reading, or
        /// when a chunk reports 500 or more extents. A file that cannot be opened with the first
        /// access mask is retried with a second mask and marked not Moveable. If that also fails,
        /// the result carries only the file name, Moveable false and the preallocated extent array.
        /// </summary>
        public FileClusters GetFileBitmap(string fileName, ref bool cancel)
        {
            if (cancel)
            {
                return default(FileClusters);
            }
            Log.Instance.Debug("Analysing Phase 1");
            RETRIEVAL_POINTERS_BUFFER rETRIEVAL_POINTERS_BUFFER = default(RETRIEVAL_POINTERS_BUFFER);
            long extentsCounter = 0L;
            LARGE_INTEGER li;
            int status = 0;
            Log.Instance.Debug("Analysing Phase 2");
            FileClusters list = default(FileClusters);
            list.Extents = new Extent[512];
            list.FileName = fileName;
            Log.Instance.Debug("Analysing Phase 3");
            IntPtr hFile = Win32.CreateFile(fileName, 384u, 3u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);
            Log.Instance.Debug("Analysing Phase 4");
            if (hFile.ToInt64() == -1)
            {
                Log.Instance.Debug("Analysing Phase 4.1");
                list.Moveable = false;
                hFile = Win32.CreateFile(fileName, 2147483648u, 3u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);

                if (hFile.ToInt64() == -1)
                {
                    return list;
                }
            }
            else
            {
                Log.Instance.Debug("Analysing Phase 4.2");
                list.Moveable = true;
            }
            li.HighWORD = 0;
            li.LowWORD = 0;
            Log.Instance.Debug("Analysing Phase 5");
            do
            {
                Log.Instance.Debug("Analysing Phase 6");

                uint Size=0;
                // Each request gets an 8208-byte buffer, read as an extent count, a starting VCN,
                // and then that many pairs of 64-bit NextVcn and LCN values; li supplies the VCN
                // to start from, 0 on the first pass.
                IntPtr numPtr = InvokeDeviceIOControl(hFile, 589939u, li, ref Size, ref status, 8208u);
                long outputPointer = numPtr.ToInt64();
                rETRIEVAL_POINTERS_BUFFER.ExtentCount = (int)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(int));
                numPtr = (IntPtr)((long)numPtr + 4);
                Log.Instance.Debug("Analysing Phase 7");
                long num3 = (long)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(long));
                rETRIEVAL_POINTERS_BUFFER.StartingVcn = Helpers.LargeIntegerFromInt64(num3);
                // Assigned while list.StartingVcn is still zero, so the first non-zero starting
                // VCN seen is the one kept.
                if ((list.StartingVcn.HighWORD == 0) && (list.StartingVcn.LowWORD == 0))
                {
                    list.StartingVcn = rETRIEVAL_POINTERS_BUFFER.StartingVcn;
                }
                Log.Instance.Debug("Analysing Phase 8");
                numPtr = (IntPtr)((long)numPtr + 8);
                // A chunk with 500 or more extents ends the read: the buffer and handle are
                // released and an empty result is returned.
                if (rETRIEVAL_POINTERS_BUFFER.ExtentCount >= 500)
                {
                    Marshal.FreeHGlobal((IntPtr)outputPointer);
                    Win32.CloseHandle(hFile);
                    return default(FileClusters);
                }
                rETRIEVAL_POINTERS_BUFFER.Extents = new Extent[rETRIEVAL_POINTERS_BUFFER.ExtentCount];
                Log.Instance.Debug("Analysing Phase 9" + rETRIEVAL_POINTERS_BUFFER.ExtentCount);
                for (int i = 0; i < rETRIEVAL_POINTERS_BUFFER.ExtentCount; i++)
                {
                    Log.Instance.Debug("Analysing Phase 10 " + fileName);
                    num3 = (long)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(long));
                    rETRIEVAL_POINTERS_BUFFER.Extents[i].NextVcn = Helpers.LargeIntegerFromInt64(num3);
                    numPtr = (IntPtr)((long)numPtr + 8);
                    Helpers.InterchangeLoHi(ref rETRIEVAL_POINTERS_BUFFER.Extents[i].NextVcn);
                    num3 = (long)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(long));
                    rETRIEVAL_POINTERS_BUFFER.Extents[i].LCN = Helpers.LargeIntegerFromInt64(num3);
                    numPtr = (IntPtr)((long)numPtr + 8);
                    Helpers.InterchangeLoHi(ref rETRIEVAL_POINTERS_BUFFER.Extents[i].LCN);
                    if (cancel)
                    {
                        return default(FileClusters);
                    }
                }
                Log.Instance.Debug("Analysing Phase 11");
                // Extents accumulate across chunks. Example: a first chunk of 3 extents sets
                // ExtentsCount to 3, replaces the preallocated 512 with an array of 3 and writes
                // them at index 0. A second chunk of 2 grows the array to 5, keeps the first 3 and
                // writes the new ones at index 3. extentsCounter tracks the next free index.
                if (rETRIEVAL_POINTERS_BUFFER.ExtentCount > 0)
                {
                    Log.Instance.Debug("Analysing Phase 12");
                    list.ExtentsCount += rETRIEVAL_POINTERS_BUFFER.ExtentCount;
                    Extent[] array = new Extent[list.ExtentsCount];
                    if (list.Extents != null)
                    {
                        Array.Copy(list.Extents, array, Math.Min(list.Extents.Length, array.Length));
                    }
                    list.Extents = array;
                    Log.Instance.Debug("Analysing Phase 13");
                    if (rETRIEVAL_POINTERS_BUFFER.ExtentCount > 512)
                    {
                        Array.Copy(rETRIEVAL_POINTERS_BUFFER.Extents, 0L, list.Extents, extentsCounter, 8192L);
                        extentsCounter += 512L;
                    }
                    else
                    {
                        if (rETRIEVAL_POINTERS_BUFFER.ExtentCount != 0)
                        {
                            Array.Copy(rETRIEVAL_POINTERS_BUFFER.Extents, 0L, list.Extents, extentsCounter, rETRIEVAL_POINTERS_BUFFER.ExtentCount);
                            extentsCounter += rETRIEVAL_POINTERS_BUFFER.ExtentCount;
                        }
                    }
                    Log.Instance.Debug("Analysing Phase 14");
                    // NextVcn holds its halves interchanged, so they are put back in place here.
                    li.LowWORD = rETRIEVAL_POINTERS_BUFFER.Extents[rETRIEVAL_POINTERS_BUFFER.Extents.Length - 1].NextVcn.HighWORD;
                    li.HighWORD = rETRIEVAL_POINTERS_BUFFER.Extents[rETRIEVAL_POINTERS_BUFFER.Extents.Length - 1].NextVcn.LowWORD;
                }
                // Returns to the address AllocHGlobal gave, since parsing moved numPtr forward, so
                // the right pointer is freed.
                numPtr = (IntPtr)outputPointer;
                System.Runtime.InteropServices.Marshal.FreeHGlobal(numPtr);
                Log.Instance.Debug("Analysing Phase 15");
            }
            while ((status == 234L) && !cancel);
            Win32.CloseHandle(hFile);
            Log.Instance.Debug("Analysing Phase 16");
            return list;
        }
        /// <summary>
        /// Opens the volume, requests one bitmap chunk from LCN 0 and reads the 64-bit value at
        /// byte offset 8, the one GetVolumeBitmap stores as BitmapSize. The result is that value
        /// divided by 8 plus one, clamped first to int range and then to 4096: 20000 gives 2501,
        /// and 100000 gives 4096. Returns 0 if the volume cannot be opened; volumeTotalClusterCount
        /// is not written.
        /// </summary>
        public int GetDiskStandardClusterSize(string volumeName, ref long volumeTotalClusterCount)
        {
            new List<VolumeFreeClusters>();
            LARGE_INTEGER li = default(LARGE_INTEGER);
            uint size = 0u;
            int status = 0;
            IntPtr hVolume = OpenVolume(volumeName);

            if (hVolume.ToInt64() == 0 || hVolume.ToInt64() == -1)
            {
                return 0;
            }
            IntPtr numPtr = InvokeDeviceIOControl(hVolume, 589935u, li, ref size, ref status, 4112u);
            long num3 = (long)System.Runtime.InteropServices.Marshal.PtrToStructure((IntPtr)((long)numPtr + 8), typeof(long));
            Marshal.FreeHGlobal(numPtr);
            if (num3 > 2147483647L)
            {
                num3 = 2147483647L;
            }
            CloseVolume(hVolume);
            return Math.Min((int)((num3 / 8L) + 1L), 4096);
        }
        /// <summary>
        /// Returns null when the volume cannot be opened. volumeTotalClusterCount receives the
        /// first non-zero bitmap size reported, taken before clamping. The list holds free runs
        /// from ProcessBitmap, and its last entry is dropped once reading ends.
        /// </summary>
        public List<VolumeFreeClusters> GetVolumeBitmap(string volumeName, ref long volumeTotalClusterCount, ref bool cancel)
        {
            List<VolumeFreeClusters> list = new List<VolumeFreeClusters>();
            LARGE_INTEGER li = default(LARGE_INTEGER);
            uint size = 0u;
            int status = 0;
            IntPtr hVolume = OpenVolume(volumeName);
            if (hVolume.ToInt64() == 0 || hVolume.ToInt64() == -1)
            {
                return null;
            }
            volumeTotalClusterCount = 0L;
            do
            {
                VOLUME_BITMAP_BUFFER volume_bitmap_buffer = default(VOLUME_BITMAP_BUFFER);
                // Each 4112-byte buffer holds a 16-byte header with the starting LCN and bitmap
                // size, then up to 4096 bitmap bytes, the same cap applied to rounds.
                IntPtr numPtr = InvokeDeviceIOControl(hVolume, 589935u, li, ref size, ref status, 4112u);
                volume_bitmap_buffer.StartingLcn = Helpers.LargeIntegerFromInt64((long)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(long)));
                numPtr = (IntPtr)((long)numPtr + 8);
                long num3 = (long)System.Runtime.InteropServices.Marshal.PtrToStructure(numPtr, typeof(long));
                volume_bitmap_buffer.BitmapSize = Helpers.LargeIntegerFromInt64(num3);
                if (volumeTotalClusterCount == 0L)
                {
                    volumeTotalClusterCount = num3;
                }
                if (num3 > 2147483647L)
                {
                    num3 = 2147483647L;
                }
                // One bit per cluster, plus one byte for a partial last byte: 20 clusters copy 3
                // bytes.
                int rounds = Math.Min((int)((num3 / 8L) + 1L), 4096);
                volume_bitmap_buffer.Buffer = new byte[rounds];
                IntPtr tmp = (IntPtr)((long)numPtr + 8);

                Marshal.Copy(tmp, volume_bitmap_buffer.Buffer, 0, rounds);
                ProcessBitmap(volume_bitmap_buffer, list);
                // The next request starts 32768 clusters further on, the number of bits in a full
                // 4096-byte chunk.
                li.LowWORD += 32768;
                numPtr = (IntPtr)((long)numPtr - 8);

                Marshal.FreeHGlobal(numPtr);
            }
            while ((status == 234) && !cancel);
            if (list.Count > 0)
            {
                list.RemoveAt(list.Count - 1);
            }
            CloseVolume(hVolume);
            return list;
        }

        /// <summary>
        /// Incremented only in ProcessBitmap and never reset, so it accumulates across every bitmap
        /// this instance reads.
        /// </summary>
        public long ClusterFreeCount { get { return clusterFreeCount; } }

        /// <summary>
        /// Number of free Clusters
        /// </summary>
        long clusterFreeCount=0;

        /// <summary>
        /// Turns one bitmap chunk into free runs, where a set bit is a used cluster and a clear bit
        /// a free one. Example from LCN 0 with bits 1,0,1,1,0,0,0,0: the first bit moves LCN to 1
        /// and the clear bit starts a run. The next set bit records a run of 1 at LCN 1 and moves
        /// LCN to 3, the fourth bit moves it to 4, and the last four clear bits stay pending.
        /// </summary>
        private void ProcessBitmap(VOLUME_BITMAP_BUFFER bitmapMap, IList<VolumeFreeClusters> freeClusters)
        {
            byte[] numArray = new byte[8];
            long num2;
            int num3;
            int num4;
            int num5;
            // Masks 1, 2, 4 … 128 select bit j % 8 of byte j / 8, least significant bit first.
            for (int i = 0; i < 8; i++)
            {
                numArray[i] = (byte)Math.Pow(2.0, (double)i);
            }
            // A chunk whose bitmap needs fewer than 4096 bytes is treated as the last one and
            // scanned for BitmapSize.LowWORD bits; a full chunk is scanned for all 32768 bits.
            if ((bitmapMap.BitmapSize.LowWORD / 8) < 4096)
            {
                num2 = bitmapMap.BitmapSize.LowWORD;
            }
            else
            {
                num2 = 32768L;
            }
            // A chunk starting at LCN 0 begins a new read, so the run state left from earlier
            // calls is dropped; later chunks continue the pending run.
            if ((bitmapMap.StartingLcn.HighWORD == 0) && (bitmapMap.StartingLcn.LowWORD == 0))
            {
                LCN = 0;
                nClustersFree = 0;
            }
            num3 = freeClusters.Count;
            num4 = 0;
            num5 = 0;
            for (int j = 0; j < num2; j++)
            {
                if ((bitmapMap.Buffer[j / 8] & numArray[j % 8]) == numArray[j % 8])
                {
                    num4++;
                    if (nClustersFree != 0)
                    {
                        num5++;
                        VolumeFreeClusters item = default(VolumeFreeClusters);
                        item.ClusterCount = nClustersFree;
                        item.startLCN.HighWORD = bitmapMap.StartingLcn.HighWORD;
                        item.startLCN.LowWORD = LCN;
                        item.startLcnlong = Helpers.Int64FromLargeInteger(item.startLCN);
                        freeClusters.Add(item);
                        num3++;
                        clusterFreeCount++;
                        LCN += nClustersFree;
                        nClustersFree = 0;
                    }
                    LCN++;
                }
                else
                {
                    nClustersFree++;
                    clusterFreeCount++;
                }
            }
            // Only the final chunk flushes. A pending run is added, which in the example above is
            // a run of 4 at LCN 4; with no run pending, the last recorded run is removed instead.
            if ((bitmapMap.BitmapSize.LowWORD / 8) < 4096)
            {
                if (nClustersFree != 0)
                {
                    VolumeFreeClusters clusters2 = default(VolumeFreeClusters);
                    clusters2.ClusterCount = nClustersFree;
                    clusters2.startLCN.HighWORD = bitmapMap.StartingLcn.HighWORD;
                    clusters2.startLCN.LowWORD = LCN;
                    clusters2.startLcnlong = Helpers.Int64FromLargeInteger(clusters2.startLCN);
                    freeClusters.Add(clusters2);
                    LCN += nClustersFree;
                }
                else if (freeClusters.Count > 0)
                {
                    freeClusters.RemoveAt(freeClusters.Count - 1);
                }
            }
        }

        /// <summary>
        /// Pins the 64-bit start position as the input buffer, allocates inSize unmanaged bytes for
        /// output and calls DeviceIoControl. The caller must free the returned allocation whether
        /// or not the call succeeded. status holds the last Win32 error, read right after the call,
        /// and size holds the bytes written.
        /// </summary>
        private IntPtr InvokeDeviceIOControl(IntPtr hFile, uint constant, LARGE_INTEGER li, ref uint size, ref int status, uint inSize)
        {
            long num = 0L;
            num = Helpers.Int64FromLargeInteger(li);
             GCHandle hnd= GCHandle.Alloc(num, GCHandleType.Pinned);
             IntPtr inputPointer = hnd.AddrOfPinnedObject();
            uint num3 = inSize;
             IntPtr OutputPointer = Marshal.AllocHGlobal((int)num3);
            Win32.DeviceIoControl(hFile, constant, inputPointer, (uint)Marshal.SizeOf(num), OutputPointer, num3, out size, IntPtr.Zero);
            status = Marshal.GetLastWin32Error();
            hnd.Free();
            return OutputPointer;
        }

        private void CloseVolume(IntPtr hVolume)
        {
            Win32.CloseHandle(hVolume);
        }
    }
}
