/*
 * Turns the flat entry lists from EntryAllocationService into the subcategory lists for each
 * category. Every allocate method builds one or more AdjustmentSubcategory objects and names each
 * from the running WPF application's resources. It fills each subcategory's Members from a
 * matching EntryAllocationService getter and keeps it only when members are present. The result
 * then goes through filterEmptySubcategories, which hands back null instead of an empty list. All
 * these methods share the single EntryAllocationService made in the constructor, and they need
 * Application.Current with the resource keys loaded, since FindResource throws on a missing key.
 */
using AbLog.Interfaces;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Model.Interface;
using System.Collections.Generic;
using System.Windows;

namespace AdjustmentsManager.logic
{
    /**
     * The entries for the categories will be collected (in EntryAllocationService) and must then be separated into their respective
     * subcategories. This class is responsible for this.
     */
    class SublistAllocationService
    {
        /// <summary>
        /// Created once in the constructor and used by every allocate method as the only source of
        /// Members lists.
        /// </summary>
        private EntryAllocationService entryService;
        /// <summary>
        /// Only handed on to EntryAllocationService; nothing in this class writes to it directly.
        /// </summary>
        private IAbLog log;

        /// <summary>
        /// Builds its own EntryAllocationService with the same log, so both share one log instance.
        /// </summary>
        internal SublistAllocationService(IAbLog log)
        {
            this.log = log;
            entryService = new EntryAllocationService(log);
        }

        /**
         * It may happen that toml files hold no member information or no data at all. These subcategories will be deleted from the subcategory list.
         */
        private List<object> filterEmptySubcategories(List<object> subCategories)
        {
            List<object> collection = new List<object>();
            foreach (object o in subCategories)
            {
                // The exact-type check drops subclasses of AdjustmentSubcategory and any other
                // object; only a null Members list is filtered here, so an empty list still
                // passes.
                if (o.GetType() == typeof(AdjustmentSubcategory) && ((AdjustmentSubcategory)o).Members != null)
                {
                    collection.Add(o);
                }
            }
            // Null, not an empty list, means nothing was kept: if all four visualisation getters
            // return null, allocateVisualisationEntries returns null.
            return collection.Count > 0 ? collection : null;
        }

        /// <summary>
        /// Collects up to four subcategories in the fixed order Desktop, Taskbar, Help, Others; a
        /// subcategory whose getter returns null or an empty list is skipped, so the result holds
        /// one to four items, or is null.
        /// </summary>
        internal List<object> allocateVisualisationEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory desktop = new AdjustmentSubcategory();
            // FindResource throws if the key is missing, and the cast fails if the resource is not
            // a string.
            desktop.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Desktop");
            desktop.Members = entryService.getVisualisationEntries_Desktop();
            if (desktop.Members != null && desktop.Members.Count != 0)
            {
                subcategories.Add(desktop);
            }

            // This variable holds the Taskbar subcategory, filled from the taskbar getter.
            AdjustmentSubcategory visualisation = new AdjustmentSubcategory();
            visualisation.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Taskbar");
            visualisation.Members = entryService.getVisualisationEntries_Taskbar();
            if (visualisation.Members != null && visualisation.Members.Count != 0)
            {
                subcategories.Add(visualisation);
            }

            // The Help resource name is paired with the popup getter here.
            AdjustmentSubcategory popup = new AdjustmentSubcategory();
            popup.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Help");
            popup.Members = entryService.getVisualisationEntries_Popup();
            if (popup.Members != null && popup.Members.Count != 0)
            {
                subcategories.Add(popup);
            }

            AdjustmentSubcategory others = new AdjustmentSubcategory();
            others.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Others");
            others.Members = entryService.getVisualisationEntries_Others();
            if (others.Members != null && others.Members.Count != 0)
            {
                subcategories.Add(others);
            }
            // After the checks above, this call only turns an empty list into null.
            return filterEmptySubcategories(subcategories);
        }

        /// <summary>
        /// A single Startmenu subcategory, filled from the explorer start menu getter; the method
        /// returns null when that getter yields no entries.
        /// </summary>
        internal List<object> allocateStartmenuEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory startmenu = new AdjustmentSubcategory();
            startmenu.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Startmenu");
            startmenu.Members = entryService.getExplorerEntries_Startmenu();
            if (startmenu.Members != null && startmenu.Members.Count != 0)
            {
                subcategories.Add(startmenu);
            }
            return filterEmptySubcategories(subcategories);
        }

        /// <summary>
        /// Builds Shortcuts then ContextMenu; either one is left out when its getter returns null
        /// or no entries.
        /// </summary>
        internal List<object> allocateExplorerEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory shortcuts = new AdjustmentSubcategory();
            shortcuts.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.Shortcuts");
            shortcuts.Members = entryService.getExplorerEntries_Shortcut();
            if (shortcuts.Members != null && shortcuts.Members.Count != 0)
            {
                subcategories.Add(shortcuts);
            }
            AdjustmentSubcategory contextmenu = new AdjustmentSubcategory();
            contextmenu.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.ContextMenu");
            contextmenu.Members = entryService.getExplorerEntries_ContextMenu();
            if (contextmenu.Members != null && contextmenu.Members.Count != 0)
            {
                subcategories.Add(contextmenu);
            }
            return filterEmptySubcategories(subcategories);
        }

        /// <summary>
        /// Combines FilesFolders and LastUsedDocuments subcategories, both filled from explorer
        /// getters, in that order.
        /// </summary>
        internal List<object> allocateFileAndFolderEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory filesFolders = new AdjustmentSubcategory();
            filesFolders.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.FilesFolders");
            filesFolders.Members = entryService.getExplorerEntries_FileFolder();
            if (filesFolders.Members != null && filesFolders.Members.Count != 0)
            {
                subcategories.Add(filesFolders);
            }

            AdjustmentSubcategory filesLastused = new AdjustmentSubcategory();
            filesLastused.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.LastUsedDocuments");
            filesLastused.Members = entryService.getExplorerEntries_Lastused();
            if (filesLastused.Members != null && filesLastused.Members.Count != 0)
            {
                subcategories.Add(filesLastused);
            }
            return filterEmptySubcategories(subcategories);
        }

        /// <summary>
        /// Wraps all network entries in one subcategory under the General resource name, which
        /// systemstart and operating system also use.
        /// </summary>
        internal List<object> allocateNetworkEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory network = new AdjustmentSubcategory();
            network.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.General");
            network.Members = entryService.getNetworkEntries_General();
            if (network.Members != null && network.Members.Count != 0)
            {
                subcategories.Add(network);
            }
            return filterEmptySubcategories(subcategories);
        }

        internal List<object> allocateSystemstartEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory systemstart = new AdjustmentSubcategory();
            systemstart.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.General");
            systemstart.Members = entryService.getSystemstartEntries_General();
            // Only null is checked here, so an empty list from the getter also survives
            // filterEmptySubcategories and the method returns one subcategory with no members
            // instead of null.
            if (systemstart.Members != null)
            {
                subcategories.Add(systemstart);
            }
            return filterEmptySubcategories(subcategories);
        }

        /// <summary>
        /// Same single General subcategory pattern as network, filled from the operating system
        /// getter.
        /// </summary>
        internal List<object> allocateOperatingSystemEntries()
        {
            List<object> subcategories = new List<object>();

            AdjustmentSubcategory operatingSystem = new AdjustmentSubcategory();
            operatingSystem.Name = (string)Application.Current.FindResource("AdjustmentsManager.Subcategory.General");
            operatingSystem.Members = entryService.getOperatingSystemEntries_General();
            if (operatingSystem.Members != null && operatingSystem.Members.Count != 0)
            {
                subcategories.Add(operatingSystem);
            }
            return filterEmptySubcategories(subcategories);
        }



    }
}
