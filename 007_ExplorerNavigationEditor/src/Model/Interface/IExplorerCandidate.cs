using ExplorerNavigationEditor.Model.Enums;

namespace ExplorerNavigationEditor.Model.Interface
{
    /// <summary>
    /// IExplorerEntry interface for candidate(temporary) item addition.
    /// </summary>
    public interface IExplorerCandidate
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
    }
}
