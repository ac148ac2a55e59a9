/*
 * Data holder for a favorite folder that can be added to the sidebar; SidebarService builds seven
 * fixed ones, each with a localized Name.
 */
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;

namespace ExplorerNavigationEditor.Model.Candidates
{
    public class FavoriteCandidate : IExplorerCandidate
    {
        public ExplorerCategory Category { get; set; }

        public ExplorerItemType EntryType { get; set; }

        public string Name { get; set; }

        public string RegistryID { get; set; }
    }
}
