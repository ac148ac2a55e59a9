/*
 * Decides whether files found by a scan hold the same content, either for one pair or for a whole
 * list of candidates. The pairwise CompareFiles routes each ComparisonAlgorithm to one check: a
 * name or size check, a few sampled bytes, a full hash, or a full byte read. Its default overload
 * runs the cheap checks before hashing. CompareBulkFiles hashes every entry and groups entries
 * with equal digests. For each group it either keeps the entry with the highest access priority as
 * the original and lists the others as copies, or, with SafeScan, groups entries whose security
 * compares equal. The pairwise checks that read files log missing or access-denied files and
 * report the pair as unequal.
 */
using FusionLogic.Hardlink_Management;
using FusionLogic.Helper;
using FusionLogic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AbLog.Interfaces;
using AbMft.FileSystemScanner;
using zNTFS;

namespace FusionLogic.File_Comparison
{
    /// <summary>
    /// Holds no comparison state between calls except the configuration, the log and the
    /// access-right grouping that GetGroupEntriesWithSameAccessRights rebuilds on each call.
    /// </summary>
    public class FileComparisonService
    {
        public bool CancelComparison { get; set; }

        private HardlinkWrapper hlWrapper;
        private IAbLog log;
        /// <summary>
        /// Only its SafeScan flag is read here, and that flag chooses how GetEqualHashFromBulk
        /// turns a set of equal digests into result entries.
        /// </summary>
        private FusionConfiguration config;

        /// <summary>
        /// EntryWithArraysWithSameSecurity
        /// </summary> 
        private Dictionary<FileEntry, List<FileEntry>> EntriesWithSameAccessRights;

        /// <summary>
        /// Keeps the configuration and log for later calls and builds the HardlinkWrapper from the
        /// same log.
        /// </summary>
        public FileComparisonService(FusionConfiguration config, IAbLog log)
        {
            this.log = log;
            this.config = config;
            hlWrapper = new HardlinkWrapper(log);
        }

        /// <summary>
        /// Checks sizes first, so a size mismatch returns false without opening either file. Only
        /// first.RealSize is tested against the threshold, because sizes are already known to be
        /// equal. Example: for two 10,000,000-byte files whose first eight bytes differ, the result
        /// is false and no hash is computed. For two 1,000,000-byte files, the code goes straight
        /// to SHA1.
        /// </summary>
        public bool CompareFiles(FileEntry first, FileEntry second)
        {
            if (CompareFiles(first, second, ComparisonAlgorithm.Size))
            {
                //compare bytes
                if (first.RealSize > 5042880)
                {
                    // Applies only above 5042880 bytes. Both eight-byte samples must match before
                    // the full SHA1 read of both files.
                    if (CompareFiles(first, second, ComparisonAlgorithm.First_Eight_Bytes))
                    {
                        if (CompareFiles(first, second, ComparisonAlgorithm.Last_Eight_Bytes))
                        {
                            return CompareFiles(first, second, ComparisonAlgorithm.SHA1);
                        }
                    }
                }
                else
                {
                    return CompareFiles(first, second, ComparisonAlgorithm.SHA1);
                }
            }
            // Reached when the sizes differ, or when a large pair fails the first or last
            // eight-byte check.
            return false;
        }

        /// <summary>
        /// Each algorithm maps to one private check. Every hash kind goes through isHashEqual, and
        /// any value not listed throws ArgumentException.
        /// </summary>
        public bool CompareFiles(FileEntry first, FileEntry second, ComparisonAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case ComparisonAlgorithm.FileName:
                    return isFileNameEqual(first, second);
                case ComparisonAlgorithm.Size:
                    return isSizeEqual(first, second);
                case ComparisonAlgorithm.First_Eight_Bytes:
                    return isFirstEightBytesEqual(first, second);
                case ComparisonAlgorithm.Last_Eight_Bytes:
                    return isLastEightBytesEqual(first, second);
                case ComparisonAlgorithm.RandomBytes:
                    return AreRandomBytesEqual(first, second);
                case ComparisonAlgorithm.MD5:
                    return isHashEqual(first, second, algorithm);
                case ComparisonAlgorithm.SHA1:
                    return isHashEqual(first, second, algorithm);
                case ComparisonAlgorithm.SHA256:
                    return isHashEqual(first, second, algorithm);
                case ComparisonAlgorithm.SHA512:
                    return isHashEqual(first, second, algorithm);
                case ComparisonAlgorithm.ByteRanges:
                    // Passes 8 as the chunk size. isRangeToRangeEqual reads each chunk with
                    // ToInt64, which always consumes eight bytes.
                    return isRangeToRangeEqual(first, second, 8);
                case ComparisonAlgorithm.Byte_to_Byte:
                    return isByteToByteEqual(first, second);
                default:
                    throw new ArgumentException("Invalid Comparison Algorithm is set");
            }
        }

        /// <summary>
        /// Hash algorithms are the only kinds that can group many files by digest, so any other
        /// algorithm throws before any file is read. The result is null if the worker asks to
        /// cancel or if a failure escapes the per-file handling.
        /// </summary>
        public Dictionary<FileEntry, List<FileEntry>> CompareBulkFiles(FileEntry first, List<FileEntry> bulk, ComparisonAlgorithm algorithm, BackgroundWorker worker, ScanProgress sProgress)
        {
            if (algorithm != ComparisonAlgorithm.SHA1 && algorithm != ComparisonAlgorithm.SHA256 && algorithm != ComparisonAlgorithm.SHA512 && algorithm != ComparisonAlgorithm.MD5)
            {
                throw new Exception("Only Hash Comparison Algorithms are supported");
            }

            return GetEqualHashFromBulk(bulk, algorithm, worker, sProgress);
        }

        /// <summary>
        /// Compares two FileEntries by Filenames and returns a result bool
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private bool isFileNameEqual(FileEntry first, FileEntry second)
        {
            // Both entries must be MFTFile instances, or the cast throws InvalidCastException. The
            // names are compared with ordinal, case-sensitive string equality.
            return ((MFTFile)first).Name.Equals(((MFTFile)second).Name);
        }

        /// <summary>
        /// Compares two FileEntries by its size and returns a result bool
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private bool isSizeEqual(FileEntry first, FileEntry second)
        {
            // Uses only the recorded RealSize values and never opens the files.
            return first.RealSize == second.RealSize;
        }

        /// <summary>
        /// Compares two FileEntries by its calculated hashes by the given Hash-Algorithm and returns a result bool
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private bool isHashEqual(FileEntry first, FileEntry second, ComparisonAlgorithm algorithm)
        {
            // The FileInfo objects are built before the try block, so only failures from opening
            // or reading the files reach the catch clauses below.
            FileInfo firstFile = new FileInfo(first.FullPath);
            FileInfo secondFile = new FileInfo(second.FullPath);
            try
            {
                byte[] fHash = null;
                byte[] sHash = null;

                switch (algorithm)
                {
                    case ComparisonAlgorithm.MD5:
                        using (FileStream fs = firstFile.OpenRead()) fHash = MD5.Create().ComputeHash(fs);
                        using (FileStream ss = secondFile.OpenRead()) sHash = MD5.Create().ComputeHash(ss);
                        break;
                    case ComparisonAlgorithm.SHA1:
                        using (FileStream fs = firstFile.OpenRead()) fHash = SHA1.Create().ComputeHash(fs);
                        using (FileStream ss = secondFile.OpenRead()) sHash = SHA1.Create().ComputeHash(ss);
                        break;
                    case ComparisonAlgorithm.SHA256:
                        using (FileStream fs = firstFile.OpenRead()) fHash = SHA256.Create().ComputeHash(fs);
                        using (FileStream ss = secondFile.OpenRead()) sHash = SHA256.Create().ComputeHash(ss);
                        break;
                    case ComparisonAlgorithm.SHA512:
                        using (FileStream fs = firstFile.OpenRead()) fHash = SHA512.Create().ComputeHash(fs);
                        using (FileStream ss = secondFile.OpenRead()) sHash = SHA512.Create().ComputeHash(ss);
                        break;
                }

                // Both digests stay null only when the algorithm is not one of the four hash
                // kinds. This ArgumentException is not caught below, so it reaches the caller.
                if (fHash == null && sHash == null)
                {
                    throw new ArgumentException("Invalid Comparison Algorithm is set");
                }

                // Both digests come from the same algorithm, so they have the same length and
                // indexing sHash by fHash's length stays in range.
                for (int i = 0; i < fHash.Length; i++)
                {
                    if (fHash[i] != sHash[i])
                    {
                        return false;
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                // A missing file counts as not equal. Only the first path is written to the log,
                // even when the second file is the one that was missing.
                log.Debug("File Skipped: " + first.FullPath);
                log.Debug(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                // Access denied on either file also yields false, so the scan continues with the
                // next pair.
                log.Info(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works in three stages: it hashes each entry into entryHashTable, finds digest strings
        /// shared by more than one entry, and turns each shared digest into result entries
        /// according to SafeScan. Per-file failures only drop that file. A failure outside the
        /// per-file try discards every group and returns null. An empty list makes bulkEntries[0]
        /// throw, and the final catch turns that into null as well.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> GetEqualHashFromBulk(List<FileEntry> bulkEntries, ComparisonAlgorithm algorithm, BackgroundWorker worker, ScanProgress sProgress)
        {
            List<FileEntry> bulks = new List<FileEntry>();
            Dictionary<FileEntry, List<FileEntry>> dups = new Dictionary<FileEntry, List<FileEntry>>();
            Dictionary<FileEntry, List<FileEntry>> EntryWithArrayWithSameSec = new Dictionary<FileEntry, List<FileEntry>>();
            Dictionary<FileEntry, string> entryHashTable = new Dictionary<FileEntry, string>();
            try
            {
                // Progress is sent only for heavy batches, judged by the first entry's size.
                // Example: 50 entries of 150 MiB report, because they are over 100 MiB. 200
                // entries of 10 MiB do not report, because they are under 20 MiB. The current
                // sProgress.Progress value is sent unchanged.
                if ((bulkEntries.Count > 100 && bulkEntries[0].RealSize > (1 * 1024 * 1024 * 20)) || (bulkEntries[0].RealSize > (100 * 1024 * 1024)))
                {
                    worker.ReportProgress(sProgress.Progress);
                }
                foreach (FileEntry entry in bulkEntries)
                {
                    try
                    {
                        //für cancel
                        if (worker.CancellationPending)
                        {
                            // Cancelling returns null instead of partial groups, so callers must
                            // treat null as 'no result'.
                            return null;
                        }

                        byte[] hashValue = CalculateHash(entry, algorithm);
                        string hash = null;

                        // CalculateHash returns null on I/O failure, so that file is skipped and
                        // can never join a duplicate group.
                        if (hashValue == null)
                        {
                            continue;
                        }

                        // Groups are keyed by the full digest written as a string. Every entry
                        // whose digest matches lands in the same group.
                        hash = BitConverter.ToString(hashValue);
                        // Add throws if the same entry appears twice in the list. The catch below
                        // logs that, and the first digest for that entry is kept.
                        entryHashTable.Add(entry, hash);
                    }
                    catch (Exception e)
                    {
                        // Any error for one file is logged here and the loop moves to the next
                        // entry instead of failing the batch.
                        log.Error("Could not get hash value of file " + entry.FullPath + " - " + e.Message);
                    }
                }
                //get duplicate hashvalues
                var duplicates = entryHashTable.GroupBy(x => x.Value)
                             .Select(x => new
                             {
                                 entry = x.Key,
                                 counter = x.Distinct().Count()
                             })
                             .Where(x => x.counter > 1)
                             .ToList();

                // Each item in duplicates is one digest string that more than one entry shares.
                // Because entries are dictionary keys, the distinct count equals the group size.
                // Example: three files with digest X and one with Y give a single item for X with
                // counter 3.
                foreach (var dupHash in duplicates)
                {
                    if (bulks.Count > 0)
                    {
                        bulks.Clear();
                    }

                    // Rebuilds the member list of one duplicate digest from the table. bulks is
                    // reused across digests, which is why it is cleared above.
                    foreach (var entry in entryHashTable.Where(x => x.Value == dupHash.entry))
                    {
                        bulks.Add(entry.Key);
                    }

                    // Safe-scan mode returns only subgroups whose security compares equal, keyed
                    // by the first entry of each subgroup. The indexer replaces an existing key
                    // rather than throwing. Otherwise one original per digest is kept with all its
                    // copies.
                    if (config.SafeScan)
                    {
                        //getEntriesWIthSameAccessRights
                        foreach (var group in GetGroupEntriesWithSameAccessRights(bulks))
                        {
                            EntryWithArrayWithSameSec[group.Key] = group.Value;
                        }
                    }
                    else
                    {
                        if (bulks != null)
                        {
                            //definiere "Original" nachdem die meisten Zugriffsrechte haben (BUILTIN/Administratoren\SYSTEM) - (BUILTIN/Administratoren\Administrator)                         
                            //das dürfte dann die File sein wofür sich die nutzerin entschieden hat.
                            if (bulks.Count > 1)
                            {
                                // The chosen original is taken out of the list so the value holds
                                // only the copies to merge into it. The list is copied because
                                // bulks is cleared for the next digest.
                                FileEntry original = getEntryWithMostAccessRights(bulks);
                                // Remove takes out the first matching element, so the value list
                                // ends up with every other entry of this digest.
                                bulks.Remove(original);
                                try
                                {
                                    // Add throws ArgumentException when original is already a key
                                    // from an earlier digest. The catch logs it and drops this
                                    // digest's group.
                                    EntryWithArrayWithSameSec.Add(original, new List<FileEntry>(bulks));
                                }
                                catch (ArgumentException e)
                                {
                                    log.Error(((MFTFile)original).Name + " already exists in duplicate colleciton - " + e.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                // FileNotFoundException must come before IOException because it derives from it.
                // Each of these handlers abandons all groups built so far and returns null.
                log.Debug("File Not Found");
                return null;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Debug("Error while comparing files");
                return null;
            }
            catch (IOException e)
            {
                log.Debug("File is in use");
                return null;
            }
            catch (Exception e)
            {
                // Catches everything else outside the per-file try, for example from progress
                // reporting or security lookups, and also returns null.
                log.Error(e.Message);
                return null;
            }
            // Maps each kept entry to the entries that share its digest and, in safe-scan mode,
            // its security.
            return EntryWithArrayWithSameSec;
        }

        /// <summary>
        /// Builds a FusionFileSecurity for each entry and folds the list pairwise through
        /// determineHighestAccessRight. On ties the earlier entry wins. Example: priorities 2, 5, 5
        /// select the second entry.
        /// </summary>
        private FileEntry getEntryWithMostAccessRights(List<FileEntry> duplicates)
        {
            List<FusionFileSecurity> FusionSecs = new List<FusionFileSecurity>();
            FileEntry currentHighestAccessRight = null;

            foreach (FileEntry entry in duplicates)
            {
                FusionSecs.Add(new FusionFileSecurity(entry));
            }

            foreach (FusionFileSecurity sec in FusionSecs)
            {
                if (currentHighestAccessRight != null)
                {
                    // Wraps the current winner again on every step, so its Priority is recomputed
                    // for each comparison.
                    currentHighestAccessRight = determineHighestAccessRight(new FusionFileSecurity(currentHighestAccessRight), sec);
                }
                else
                {
                    currentHighestAccessRight = sec.FusionEntry;
                }
            }
            //backup if there will be no higher access right determined
            if (currentHighestAccessRight == null)
            {
                // Used only if the fold ends with no entry.
                return duplicates.Last();
            }
            else
            {
                return currentHighestAccessRight;
            }
        }

        /// <summary>
        /// Priorities are compared as integers. The new entry wins only on a strictly greater
        /// value, so equal priorities keep the current one.
        /// </summary>
        private FileEntry determineHighestAccessRight(FusionFileSecurity current, FusionFileSecurity newSec)
        {
            FileAccessPriority newAccessRightPriority = newSec.Priority;

            int currentAccessRieghtPriority = (int)current.Priority;
            if ((int)newAccessRightPriority > currentAccessRieghtPriority)
            {
                return newSec.FusionEntry;
            }
            else
            {
                return current.FusionEntry;
            }
        }

        /// <summary>
        /// Pairs each entry with the other entries still in the pool whose FusionFileSecurity
        /// compares equal, then removes all grouped entries from the pool. Example: A and B equal,
        /// C and D equal but different from A. A gets [B] and both leave the pool. B finds no
        /// match. C gets [D]. At D the pool is empty, giving {A:[B], C:[D]}. An entry with no equal
        /// partner appears nowhere in the result.
        /// </summary>
        private Dictionary<FileEntry, List<FileEntry>> GetGroupEntriesWithSameAccessRights(List<FileEntry> entries)
        {
            //Reset Dictionary bevor wirklich németig
            EntriesWithSameAccessRights = new Dictionary<FileEntry, List<FileEntry>>();
            List<FusionFileSecurity> fileSecs = new List<FusionFileSecurity>();

            foreach (FileEntry entry in entries)
            {
                fileSecs.Add(new FusionFileSecurity(entry));
            }

            foreach (FileEntry entry in entries)
            {
                FusionFileSecurity fsec = new FusionFileSecurity(entry);
                List<FileEntry> entriesWithEqualAccessRights = new List<FileEntry>();

                // An empty pool means every remaining entry is already grouped, so the loop stops
                // early.
                if (fileSecs.Count == 0)
                {
                    break;
                }

                foreach (FusionFileSecurity sec in fileSecs)
                {
                    // Skips the entry's own security object so an entry is never listed as its own
                    // duplicate.
                    if (entry != sec.FusionEntry)
                    {
                        if (fsec.Equals(sec))
                        {
                            entriesWithEqualAccessRights.Add(sec.FusionEntry);
                        }
                    }
                }
                if (entriesWithEqualAccessRights.Count > 0)
                {
                    // Only entries with at least one match become keys.
                    EntriesWithSameAccessRights.Add(fsec.FusionEntry, entriesWithEqualAccessRights);
                }

                //Remove grouped entries from the list
                foreach (var entryGroup in EntriesWithSameAccessRights)
                {
                    // The removal step builds new FusionFileSecurity objects, so Contains and
                    // Remove find pool items through Equals. Running this after each entry keeps
                    // already grouped entries from starting or joining later groups.
                    FusionFileSecurity firstEntry = new FusionFileSecurity(entryGroup.Key);
                    if (fileSecs.Contains(firstEntry))
                    {
                        fileSecs.Remove(firstEntry);
                    }
                    foreach (FileEntry duplicate in entryGroup.Value)
                    {
                        FusionFileSecurity fs = new FusionFileSecurity(duplicate);
                        if (fileSecs.Contains(fs))
                        {
                            fileSecs.Remove(fs);
                        }
                    }
                }
            }
            return EntriesWithSameAccessRights;
        }

        /// <summary>
        /// Reads both files in chunks of byteRange bytes and compares each chunk as a 64-bit value,
        /// so byteRange must be at least 8. Example: a 20-byte file needs ceil(20/8) = 3
        /// iterations.
        /// </summary>
        private bool isRangeToRangeEqual(FileEntry first, FileEntry second, int byteRange)
        {
            int byteRangeDefault = byteRange;
            try
            {
                // A size mismatch returns before any file is opened.
                if (first.RealSize != second.RealSize)
                {
                    return false;
                }
                uint iterations = ((uint)Math.Ceiling((double)first.RealSize / byteRangeDefault));
                FileInfo one = new FileInfo(first.FullPath);
                FileInfo two = new FileInfo(second.FullPath);
                using (FileStream oneStream = one.OpenRead())
                {
                    using (FileStream twoStream = two.OpenRead())
                    {
                        byte[] f = new byte[byteRangeDefault];
                        byte[] s = new byte[byteRangeDefault];

                        for (uint i = 0; i < iterations; i++)
                        {
                            oneStream.Read(f, 0, byteRangeDefault);
                            twoStream.Read(s, 0, byteRangeDefault);
                            if (BitConverter.ToInt64(f, 0) != BitConverter.ToInt64(s, 0))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                log.Info(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Info(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares one byte at a time for the whole file, which is the slowest and most exact
        /// check. The size check uses RealSize, while the loop count comes from the first file's
        /// length on disk.
        /// </summary>
        private bool isByteToByteEqual(FileEntry first, FileEntry second)
        {
            FileInfo one = new FileInfo(first.FullPath);
            FileInfo two = new FileInfo(second.FullPath);
            try
            {
                if (first.RealSize != second.RealSize)
                {
                    return false;
                }

                using (FileStream oneStream = one.OpenRead())
                {
                    using (FileStream twoStream = two.OpenRead())
                    {
                        for (uint i = 0; i < one.Length; i++)
                        {
                            // ReadByte returns -1 at end of stream, so a stream that ends early
                            // differs from one that still returns a byte.
                            if (oneStream.ReadByte() != twoStream.ReadByte())
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                log.Debug(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Debug(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Debug(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Debug(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the first eight bytes of each file as one Int64. A file shorter than eight
        /// bytes leaves the rest of its new buffer at zero. Example: a 3-byte file is compared as
        /// those 3 bytes followed by five zero bytes.
        /// </summary>
        private bool isFirstEightBytesEqual(FileEntry first, FileEntry second)
        {
            FileInfo one = new FileInfo(first.FullPath);
            FileInfo two = new FileInfo(second.FullPath);
            int byteSize = 8;
            try
            {
                using (FileStream oneStream = one.OpenRead())
                {
                    using (FileStream twoStream = two.OpenRead())
                    {
                        byte[] f = new byte[byteSize];
                        byte[] s = new byte[byteSize];

                        oneStream.Read(f, 0, byteSize);
                        twoStream.Read(s, 0, byteSize);
                        if (BitConverter.ToInt64(f, 0) != BitConverter.ToInt64(s, 0))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                log.Info(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Info(first.FullPath + " and " + second.FullPath + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each stream seeks from its own length, so files of different sizes are each compared by
        /// their own tail.
        /// </summary>
        private bool isLastEightBytesEqual(FileEntry first, FileEntry second)
        {
            FileInfo one = new FileInfo(first.FullPath);
            FileInfo two = new FileInfo(second.FullPath);
            int byteSize = 8;
            try
            {
                using (FileStream oneStream = one.OpenRead())
                {
                    using (FileStream twoStream = two.OpenRead())
                    {
                        byte[] f = new byte[byteSize];
                        byte[] s = new byte[byteSize];
                        // Seeks to the last eight bytes. For example, a 100-byte file is read from
                        // offset 92. Files shorter than eight bytes are read from offset 0.
                        oneStream.Seek(Math.Max(0, oneStream.Length - (byteSize)), SeekOrigin.Begin);
                        twoStream.Seek(Math.Max(0, twoStream.Length - (byteSize)), SeekOrigin.Begin);
                        oneStream.Read(f, 0, byteSize);
                        twoStream.Read(s, 0, byteSize);
                        if (BitConverter.ToInt64(f, 0) != BitConverter.ToInt64(s, 0))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                log.Info(one.FullName + " and " + two.FullName + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Info(one.FullName + " and " + two.FullName + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Samples eight bytes at a few evenly spaced offsets, all taken from the first file's
        /// length and used on both files. Example: for a 100-byte file, partCount stays 4,
        /// blocksize is 25, and reads start at 25, 50, 75 and 100.
        /// </summary>
        private bool AreRandomBytesEqual(FileEntry first, FileEntry second)
        {
            FileInfo one = new FileInfo(first.FullPath);
            FileInfo two = new FileInfo(second.FullPath);
            try
            {
                using (FileStream oneStream = one.OpenRead())
                {
                    using (FileStream twoStream = two.OpenRead())
                    {
                        //parts to get
                        int partCount = 4;
                        int byteSize = 8;
                        if ((partCount * byteSize) > oneStream.Length)
                        {
                            // Files under 32 bytes are sampled at two offsets instead of four.
                            partCount = 2;
                        }
                        byte[] f = new byte[8];
                        byte[] s = new byte[8];
                        // The division is long integer division before the conversion to decimal,
                        // so Math.Floor below leaves the value unchanged. Example: a length of 101
                        // over 4 parts gives 25.
                        decimal blocksize = oneStream.Length / partCount;

                        for (int x = 1; x <= partCount; x++)
                        {
                            long pos = (long)(Math.Floor(blocksize) * x);
                            oneStream.Seek(pos, SeekOrigin.Begin);
                            twoStream.Seek(pos, SeekOrigin.Begin);
                            oneStream.Read(f, 0, byteSize);
                            twoStream.Read(s, 0, byteSize);
                            if (BitConverter.ToInt64(f, 0) != BitConverter.ToInt64(s, 0))
                            {
                                return false;
                            }
                        }
                    }
                }

            }
            catch (FileNotFoundException e)
            {
                log.Info(one.FullName + " and " + two.FullName + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Info(one.FullName + " and " + two.FullName + " could not be compared");
                log.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw digest for the four hash kinds, or null for any other algorithm. Any
        /// IOException, including FileNotFoundException, also gives null.
        /// UnauthorizedAccessException is not an IOException, so it reaches the caller's per-entry
        /// catch.
        /// </summary>
        private byte[] CalculateHash(FileEntry info, ComparisonAlgorithm hashAlgorithm)
        {
            try
            {
                FileInfo secondFileInfo = new FileInfo(info.FullPath);
                using (FileStream stream = secondFileInfo.OpenRead())
                {
                    switch (hashAlgorithm)
                    {
                        case ComparisonAlgorithm.MD5:
                            return MD5.Create().ComputeHash(stream);
                        case ComparisonAlgorithm.SHA1:
                            return SHA1.Create().ComputeHash(stream);
                        case ComparisonAlgorithm.SHA256:
                            return SHA256.Create().ComputeHash(stream);
                        case ComparisonAlgorithm.SHA512:
                            return SHA512.Create().ComputeHash(stream);
                    }
                }
            }
            catch (IOException e)
            {
                // The caller treats null as 'skip this file', so read failures drop the entry
                // quietly, with no log message.
                return null;
            }
            return null;
        }
    }
}
