using ExplorerNavigationEditor.Model.Enums;
using Microsoft.Win32;

namespace ExplorerNavigationEditor.Model.Interface
{
    /// <summary>
    /// IExplorerEntry interface.
    /// </summary>
    public interface IExplorerEntry
    {
        /// <summary>
        /// Name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Registry ID.
        /// </summary>      
        string RegistryID { get; set; }

        /// <summary>
        /// Explorer category.
        /// </summary>
        ExplorerCategory Category { get; set; }

        /// <summary>
        /// Explorer item type.
        /// </summary>
        ExplorerItemType EntryType { get; set; }

        /// <summary>
        /// Registry Key information.
        /// </summary>
        RegistryKey RegKey { get; set; }
        
        /// <summary>
        /// Registry is writable or not.
        /// </summary>
        bool IsWritable { get; set; }
    }
}
