using System;
using System.Runtime.InteropServices.ComTypes;

namespace ChuckCore.Perform.RegexInterpreter.Helpers {
    /// <summary>
    /// Field order mirrors the native layout, so members must not be reordered or removed if it is
    /// marshalled.
    /// </summary>
    public struct INTERNET_CACHE_ENTRY_INFO {
        /// <summary>
        /// Size of the structure in bytes. This is the size of INTERNET_CACHE_ENTRY_INFO including any additional data appended to the structure
        /// </summary>
        public uint dwStructSize; //DWORD

        /// <summary>
        /// Address of a null-terminated string containing the URL name of the cached entry information. If NULL, then the length of this string is returned in lpdwBufferSizeInBytes
        /// </summary>
        public string lpszSourceUrlName; //LPSTR

        /// <summary>
        /// Address of a null-terminated string containing the name of the file where the cached information is stored. If lpszLocalFileName is NULL on input, then the size required for lpszLocalFileName, in TCHARs, is returned in lpdwBufferSizeInBytes. At least MAX_PATH TCHARs must be allocated in this situation to receive the fully-qualified path (if any) and file name
        /// </summary>
        public string lpszLocalFileName; //LPSTR

        /// <summary>
        /// entry type. Can be 1 or more of the following values combined using the bitwise OR (|) operator
        /// </summary>
        public CacheEntryTypes CacheEntryType;

        /// <summary>
        /// The number of times the cached entry has been retrieved
        /// </summary>
        public uint dwUseCount; //DWORD

        /// <summary>
        /// Counted alongside dwUseCount in the native structure.
        /// </summary>
        public uint dwHitRate; //DWORD

        /// <summary>
        /// Address of a variable that receives the value of the bottom (least significant) 32 bits of the 64-bit integer representing the cached file size, in bytes
        /// </summary>
        public uint dwSizeLow; //DWORD

        /// <summary>
        /// Address of a variable that receives the value of the top (most significant) 32 bits of the 64-bit integer representing the cached file size. The size is measured in bytes
        /// </summary>
        public uint dwSizeHigh; //DWORD

        /// <summary>
        /// Address of a FILETIME structure that receives the time of the last modification of the file that sourced this entry into the cache
        /// </summary>
        public FILETIME LastModifiedTime; //FILETIME

        /// <summary>
        /// Address of a FILETIME structure that receives the expiration time of the cached file
        /// </summary>
        public FILETIME ExpireTime; //FILETIME

        /// <summary>
        /// Address of a FILETIME structure that receives the last time the cached file was accessed
        /// </summary>
        public FILETIME LastAccessTime; //FILETIME

        /// <summary>
        /// Address of a FILETIME structure that receives the last time the cached file was synchronized with the source
        /// </summary>
        public FILETIME LastSyncTime; //FILETIME

        /// <summary>
        /// Address of a buffer that receives the associated header information. If the value of this member is NULL on input and the header information exists, the required buffer size is returned in the lpdwHeaderInfoSize parameter
        /// </summary>
        public System.IntPtr lpHeaderInfo;
        /// <summary>
        /// Address of a variable that receives the size of the header information. The size is measured in TCHARs if the header information is requested in text format, or in bytes if requested in binary format. If the lpHeaderInfo member is NULL on input, the required buffer size is returned in this member. The size includes the terminating null character
        /// </summary>
        public uint dwHeaderInfoSize; //DWORD

        /// <summary>
        /// Extension of the cached file, as a native pointer to a string.
        /// </summary>
        public string lpszFileExtension; //LPTSTR

        /// <summary>
        /// Reserved for future use
        /// </summary>
        public uint dwReserved; //Dword

        /// <summary>
        ///  Specifies the duration that a cached entry is exempt from being automatically deleted. By default, when the cache file system attempts to recover disk space, files are deleted in order of age (oldest file first). Setting this member to a nonzero value exempts this file from being deleted automatically until the specified time has elapsed. The value is valid only if the file size is greater than 0x0000FFFFFFFF
        /// </summary>
        public uint dwExemptDelta; //DWORD
    }

}
