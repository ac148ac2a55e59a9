/*
 * Thin facade for the UI: each sidebar operation is forwarded unchanged to one SidebarService, so
 * nulls and exceptions from the service reach the caller as they are.
 */
using AbLog.Interfaces;
using ExplorerNavigationEditor.Model.Entries;
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;
using System.Collections.Generic;

namespace ExplorerNavigationEditor
{
    public class NavigationEditorController
    {
        private IAbLog log = null;
        private SidebarService explorerService = null;

        /// <summary>
        /// The service is created here and shares this log, so each controller owns one service
        /// with its own IdAllocationHelper.
        /// </summary>
        public NavigationEditorController(IAbLog log)
        {
            this.log = log;
            this.explorerService = new SidebarService(log);
        }

        public List<IExplorerEntry> GetCurrentSidebarEntries(ExplorerCategory type)
        {
            return explorerService.GetCurrentEntries(type);
        }

        public List<IExplorerCandidate> GetSideBarCandidates(ExplorerCategory type)
        {
            return explorerService.GetCandidates(type);
        }

        public IExplorerEntry CreateSidebarEntry(IExplorerCandidate candidate)
        {
            return explorerService.CreateEntry(candidate);
        }

        public IExplorerCandidate RemoveSidebarEntry(IExplorerEntry entry)
        {
            return explorerService.RemoveEntry(entry);
        }

        public List<IExplorerEntry> GetCloudStorageEntries()
        {
            return null;
        }
    }
}
