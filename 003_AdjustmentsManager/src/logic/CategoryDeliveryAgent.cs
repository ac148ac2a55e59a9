/*
 * Builds the adjustment categories shown to the user, each one a localized name and description
 * from the WPF application resources plus a member list from SublistAllocationService. getCategory
 * maps one CategoryEnum value to a private builder, and getAllCategory runs that mapping over
 * every enum name. Each builder fills a fresh AdjustmentCategory, asks the shared sublist service
 * for its entries, and passes the result through filterEmptyCategories, which turns a category
 * with null Members into null. The resource lookups need a running Application, because the name
 * fields are read when the agent is constructed.
 */
using AbLog.Interfaces;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Model.Enum;
using System.Collections.Generic;
using System.Windows;

namespace AdjustmentsManager.logic
{
    /// <summary>
    /// Holds no per-call state besides the shared sublist service, so each build returns a new
    /// AdjustmentCategory object.
    /// </summary>
    internal class CategoryDeliveryAgent
    {
        private IAbLog log;
        private SublistAllocationService sublistService;

        /// <summary>
        /// Field initializers run before the constructor body, so Application.Current must already
        /// exist; a missing key makes FindResource throw rather than return null.
        /// </summary>
        private string CATEGORY_VISUALISATION = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Visualisation");
        private string CATEGORY_EXPLORER = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Explorer");
        private string CATEGORY_OPERATINGSYSTEM = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem");
        private string CATEGORY_SYSTEMSTART = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Systemstart");
        private string CATEGORY_NETWORK = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Network");
        private string CATEGORY_FILESFOLDERS = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.FilesFolders");
        private string CATEGORY_STARTMENU = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Startmenu");

        internal CategoryDeliveryAgent(IAbLog log)
        {
            this.log = log;
            // The same logger is handed to the sublist service, so entry allocation logs through
            // the same sink as this agent.
            sublistService = new SublistAllocationService(log);
        }

        /// <summary>
        /// Returns null for any enum value without a case here, and also when the chosen builder's
        /// member list comes back null.
        /// </summary>
        internal AdjustmentCategory getCategory(CategoryEnum cat)
        {
            switch (cat)
            {
                case CategoryEnum.Visualisation:
                    return getVisualisationCategory();
                case CategoryEnum.ExplorerOption:
                    return getExplorerCategory();
                case CategoryEnum.OperatingSystem:
                    return getOperatingSystemCategory();
                case CategoryEnum.FilesFolders:
                    return getFileFoldersCategory();
                case CategoryEnum.Systemstart:
                    return getSystemstartCategory();
                case CategoryEnum.Network:
                    return getNetworkCategory();
                case CategoryEnum.Startmenu:
                    return getStartmenuCategory();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only a null Members list removes a category; an empty but non-null list still passes and
        /// produces a category with no entries.
        /// </summary>
        private AdjustmentCategory filterEmptyCategories(AdjustmentCategory category)
        {
            if (category.Members != null)
            {
                return category;
            }
            return null;
        }

        /// <summary>
        /// Enum values whose category is null are left out, so the list may hold fewer items than
        /// CategoryEnum has names.
        /// </summary>
        internal List<AdjustmentCategory> getAllCategory()
        {
            List<AdjustmentCategory> categories = new List<AdjustmentCategory>();
            // GetNames returns names ordered by the underlying enum values, which sets the order
            // of the returned list.
            string[] enumeratioNames = (System.Enum.GetNames(typeof(CategoryEnum)));

            foreach (string value in enumeratioNames)
            {
                // Parsing each name back gives the enum value itself, so getCategory can be called
                // with it.
                CategoryEnum enumvalue = (CategoryEnum)System.Enum.Parse(typeof(CategoryEnum), value);
                if (getCategory(enumvalue) != null)
                {
                    // The added object comes from this second getCategory call, so its members are
                    // allocated again and it is a different instance from the one tested above.
                    categories.Add(getCategory(enumvalue));
                }
            }

            return categories;
        }

        private AdjustmentCategory getVisualisationCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_VISUALISATION;
            // Unlike the name, the description is looked up on every build rather than being
            // cached in a field.
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.Visualisation");
            // The sublist service decides the members; a null result here is what later makes this
            // category null.
            result.Members = sublistService.allocateVisualisationEntries();

            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getStartmenuCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_STARTMENU;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.Startmenu");
            // Same pattern as the other builders: only the resource keys and the allocation method
            // differ.
            result.Members = sublistService.allocateStartmenuEntries();

            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getExplorerCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_EXPLORER;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.Explorer");
            result.Members = sublistService.allocateExplorerEntries();

            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getFileFoldersCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_FILESFOLDERS;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.FilesFolders");
            // If this returns null, the Files and Folders category is dropped from getAllCategory.
            result.Members = sublistService.allocateFileAndFolderEntries();


            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getNetworkCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_NETWORK;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.Network");
            result.Members = sublistService.allocateNetworkEntries();


            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getSystemstartCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_SYSTEMSTART;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.Systemstart");
            result.Members = sublistService.allocateSystemstartEntries();

            return filterEmptyCategories(result);
        }

        private AdjustmentCategory getOperatingSystemCategory()
        {
            AdjustmentCategory result = new AdjustmentCategory();
            result.Name = CATEGORY_OPERATINGSYSTEM;
            result.Description = (string)System.Windows.Application.Current.FindResource("AdjustmentsManager.Category.Description.OperatingSystem");
            // As with each builder, the category is returned only when this allocation yields a
            // non-null list.
            result.Members = sublistService.allocateOperatingSystemEntries();


            return filterEmptyCategories(result);
        }
    }
}
