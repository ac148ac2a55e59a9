using System.Linq;

namespace OWL
{
    /// <summary>
    /// Marks which registry location an application entry was read from; the scan above uses the
    /// two ApplicationFileAssociation values.
    /// </summary>
    public enum EntryType
    {
        /// <summary>
        /// HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.ext\OpenWithList
        /// OpenWithList entry got from a current user, readonly
        /// </summary>
        CurrentUser,
        /// <summary>
        /// HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.ext\OpenWithList
        /// UserChoice for OpenWith, readonly
        /// </summary>
        CurrentUserId,
        /// <summary>
        /// HKEY_CLASSES_ROOT\.ext\OpenWithList
        /// Writeable entries and also entries of HKEY_LOCAL_MACHINE.
        /// Should be the accumulation of OpenWithList entries of all current users.
        /// In reality other values will be the root-entries, because applications do not use OpenWithProgids.
        /// </summary>
        AllUserRoot,
        /// <summary>
        /// HKEY_CLASSES_ROOT\.txt\OpenWithProgids
        /// Windows decides which application or who should start the target file by this id.
        /// </summary>
        AllUserRootId,
        /// <summary>
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Applications\CasioEXEC.exe\Capabilities\FileAssociations
        /// Applications can register file associations in the registry.
        /// </summary>
        ApplicationFileAssociation,
        /// <summary>
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Applications\CasioEXEC.exe\Capabilities\FileAssociations
        /// Applications of a 32Bit-Windows on a x64-System can register file associations in the registry.
        /// </summary>
        ApplicationFileAssociation32,
        /// <summary>
        /// HKEY_CLASSES_ROOT\SystemFileAssociations\.txt\OpenWithProgids
        /// Windows uses this information on startup to determine which applications can edit or preview the file types.
        /// </summary>
        PerceivedType,
        /// <summary>
        /// HKEY_LOCAL_MACHINE\SOFTWARE\RegisteredApplications
        /// Applications can be registered with RegisterApplication.
        /// </summary>
        StandardApplication,
        /// <summary>
        /// any registry key in HKEY_LOCAL_MACHINE\SOFTWARE except for Classes and Wow6432Node
        /// </summary>
        StandardApplicationRoot
    }
}
