using System;

namespace ChuckCore.Perform.RegexInterpreter.Helpers {

    /// <summary>
    /// Flags, so an entry can combine several types; test with HasFlag or a bitwise AND, not
    /// equality.
    /// </summary>
    [Flags]
    public enum CacheEntryTypes {
        /// <summary>
        /// entry is an edited entry. Edited entries are created by web editors like FrontPage and Dreamweaver and are not downloaded from websites – think of this simply as local HTML content
        /// </summary>
        Edited = 0x00000008, //https://msdn.microsoft.com/en-us/library/windows/desktop/aa364984(v=vs.85).aspx
        /// <summary>
        /// Set on entries that hold only part of a resource.
        /// </summary>
        Sparse = 0x00010000,
        /// <summary>
        /// entry is ‘sticky’. Sticky entries are never deleted from the cache but will be removed if the user deletes their cached content. Sticky entries are usually created by adults and indicate files that should never be deleted for data integrity reasons. Think of a Microsoft Reader eBook, which a user would have paid for and which could not be downloaded from the server a second time – it may well be life threatening to an application relying on cache files to delete an entry of this type.
        /// </summary>
        Sticky = 0x00000004,
        /// <summary>
        /// Set on entries made available for offline use.
        /// </summary>
        TrackOffline = 0x00000010,
        /// <summary>
        /// entry is an online track entry. They are created by the cache itself and usually relate to tracking codes being passed to and from websites. They should be treated as sticky entries and not be deleted as this may break the applications that use this cache.
        /// </summary>
        TrackOnline = 0x00000020,
        /// <summary>
        /// entry is a cookie entry
        /// </summary>
        Cookie = 0x00100000,
        /// <summary>
        /// entry is a normal cache file entry and no flags are set
        /// </summary>
        Normal = 0x00000001,
        /// <summary>
        /// entry represents a URL history file
        /// </summary>
        UrlHistory = 0x00200000
    }

}
