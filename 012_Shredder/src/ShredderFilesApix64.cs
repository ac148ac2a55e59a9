/*
 * Mirrors the 32-bit import class against ShredderVolume64.dll, which Shredder selects whenever
 * the process runs as 64-bit. Shredder calls both classes with the same arguments, so their
 * signatures and handle handling are kept identical. StartShredder pins new delegate wrappers and
 * keeps their handles after a successful native start; StopShredder frees them under Lock once the
 * native stop returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Shredder
{
    internal class ShredderFilesApix64
    {
        /// <summary>
        /// Guards only the two handle fields; calls into the DLL itself are serialised by
        /// Shredder's SyncLock.
        /// </summary>
        private static readonly Object Lock = new Object();

        public const String SHREDDER_VOLUME_DLL_NAME = "ShredderVolume64.dll";

        [DllImport(SHREDDER_VOLUME_DLL_NAME, EntryPoint = "AddFile", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void AddFile([MarshalAs(UnmanagedType.LPWStr)] String sFilePath);

        [DllImport(SHREDDER_VOLUME_DLL_NAME, EntryPoint = "ClearList", SetLastError = true)]
        public static extern void ClearList();

        /// <summary>
        /// The enum marshals as I4, so DeleteMethods values go over as 32-bit integers.
        /// </summary>
        [DllImport(SHREDDER_VOLUME_DLL_NAME, EntryPoint = "SetMethod", SetLastError = true)]
        public static extern void SetMethod([MarshalAs(UnmanagedType.I4)] Shredder.DeleteMethods iAlgorithm, Byte Data, Byte FinalData, UInt16 Rewrite);

        [DllImport(SHREDDER_VOLUME_DLL_NAME, EntryPoint = "StopShredderFiles", SetLastError = true)]
        private static extern Boolean _StopShredder();

        [DllImport(SHREDDER_VOLUME_DLL_NAME, EntryPoint = "StartShredderFiles", SetLastError = true)]
        private static extern Boolean _StartShredder(Shredder.DeleteFileCallback pIDeleteCallback, Shredder.UpdateProgressCallback pProgressCallback);

        private static GCHandle _updateHandle = new GCHandle();

        private static GCHandle _deleteHandle = new GCHandle();

        public static bool StartShredder(Shredder.DeleteFileCallback pIDeleteCallback, Shredder.UpdateProgressCallback pProgressCallback)
        {
            // Fresh delegate instances wrap the given callbacks; these, not the caller's objects,
            // are what native code holds and what the handles pin.
            Shredder.DeleteFileCallback dbf = new Shredder.DeleteFileCallback(pIDeleteCallback);
            Shredder.UpdateProgressCallback upc = new Shredder.UpdateProgressCallback(pProgressCallback);
            GCHandle h1 = GCHandle.Alloc(dbf);
            GCHandle h2 = GCHandle.Alloc(upc);
            var result = _StartShredder(dbf, upc);
            // On success the handles move into the fields, where StopShredder frees them.
            if (result)
            {
                lock (Lock)
                {
                    _updateHandle = h2;
                    _deleteHandle = h1;
                }
            }
            return result;
        }

        public static bool StopShredder()
        {
            var result = _StopShredder();
            lock (Lock)
            {

                // IsAllocated keeps a stop with no active start from freeing a handle twice.
                if (_updateHandle.IsAllocated)
                {
                    _updateHandle.Free();
                }
                _updateHandle = new GCHandle();

                if (_deleteHandle.IsAllocated)
                {
                    _deleteHandle.Free();
                }
                _deleteHandle = new GCHandle();
            }
            return result;
        }
    }
}
