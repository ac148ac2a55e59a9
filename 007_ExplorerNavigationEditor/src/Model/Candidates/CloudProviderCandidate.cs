/*
 * Data holder for a cloud provider offered for pinning; SidebarService fills all four properties,
 * and RemoveEntry rebuilds one from a removed entry.
 */
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;

namespace ExplorerNavigationEditor.Model.Candidates
{
    public class CloudProviderCandidate : IExplorerCandidate
    {
        public ExplorerCategory Category { get; set; }

        public ExplorerItemType EntryType { get; set; }

        public string Name { get; set; }

        public string RegistryID { get; set; }
    }
}
