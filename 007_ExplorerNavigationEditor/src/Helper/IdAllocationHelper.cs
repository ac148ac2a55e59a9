using ExplorerNavigationEditor.Model.Enums;

namespace ExplorerNavigationEditor.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Registry ID - Name Allocation Class.
    /// </summary>        
    internal class IdAllocationHelper
    {
        #region [Field]
        /// <summary>
        /// Dictioned instance.
        /// </summary>
        private Dictionary<string, ExplorerItemType> idAllocationDic;
        #endregion

        #region [Constructor]
        /// <summary>
        /// Initializes a new instance of the <see cref="IdAllocationHelper"/> class.
        /// </summary>
        internal IdAllocationHelper()
        {
            // Registry IDs are matched without regard to case, as the registry names them. Add
            // throws on a repeated key, so each ID may appear only once.
            this.idAllocationDic = new Dictionary<string, ExplorerItemType>(StringComparer.OrdinalIgnoreCase);
            this.idAllocationDic.Add("{24ad3ad4-a569-4530-98e1-ab02f9417aa8}", ExplorerItemType.Images);
            this.idAllocationDic.Add("{B4BFCC3A-DB2C-424C-B029-7FE99A87C641}", ExplorerItemType.Desktop);
            this.idAllocationDic.Add("{d3162b92-9365-467a-956b-92703aca08af}", ExplorerItemType.Documents);
            this.idAllocationDic.Add("{088e3905-0323-4b02-9826-5d99428e115f}", ExplorerItemType.Downloads);
            this.idAllocationDic.Add("{3dfdf296-dbec-4fb4-81d1-6a3438bcf4de}", ExplorerItemType.Music);
            this.idAllocationDic.Add("{f86fa3ab-70d2-4fc7-9c99-fcbf05467f3a}", ExplorerItemType.Videos);
            this.idAllocationDic.Add("{0DB7E03F-FC29-4DC6-9020-FF41B59E513A}", ExplorerItemType.DrawObjects);

            this.idAllocationDic.Add("{018D5C66-4533-4307-9B53-224DE2ED1FE6}", ExplorerItemType.OneDrive);
            this.idAllocationDic.Add("{E31EA727-12ED-4702-820C-4B6445F28E1A}", ExplorerItemType.DropBox);
            this.idAllocationDic.Add("{0E270DAA-1BE6-48F2-AC49-049C67CC64B2}", ExplorerItemType.CreativeCloud);

            this.idAllocationDic.Add("{031E4825-7B94-4dc3-B131-E946B44C8DD5}", ExplorerItemType.Libraries);
        }
        #endregion


        #region [API]
        /// <summary>
        /// Get the Name correspondiong the registry ID.
        /// </summary>
        /// <param name="id">Registry ID</param>
        /// <returns>Item name.</returns>
        internal string GetName(string id)
        {
            ExplorerItemType type;
            // An ID that is not in the table yields an empty string, not the name of Images, the
            // enum's zero value.
            if (!this.idAllocationDic.TryGetValue(id, out type))
                return string.Empty;

            return this.GetLocalizedName(type);
        }

        /// <summary>
        /// Get explorer item type corresponding to the registry ID.
        /// </summary>
        /// <param name="id"> Registry ID</param>
        /// <returns>Item type</returns>
        internal ExplorerItemType GetItemType(string id)
        {
            ExplorerItemType type;
            // An ID that is not in the table returns Images, the enum's zero value, so callers
            // cannot tell a miss from a real Images entry.
            this.idAllocationDic.TryGetValue(id, out type);

            return type;
        }

        /// <summary>
        /// Get Registry ID correspondiong to the explorer item name.
        /// </summary>
        /// <param name="entry">Explorer item </param>
        /// <returns>Registry ID</returns>
        internal string GetID(ExplorerItemType entry)
        {
            // Single throws when no entry or more than one entry has this type. Each type is added
            // exactly once above, so every type except none maps to one ID.
            return this.idAllocationDic.Single(x => x.Value == entry).Key;
        }

        /// <summary>
        /// Get Type Name.
        /// </summary>
        /// <param name="type">Explorer Item Type.</param>
        /// <returns>Explorer Name.</returns>
        private string GetLocalizedName(ExplorerItemType type)
        {
            // FindResource needs a running WPF Application.Current and throws if a resource key is
            // missing from the loaded dictionaries.
            switch (type)
            {
                case ExplorerItemType.Images:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Images");
                case ExplorerItemType.Desktop:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Desktop");
                case ExplorerItemType.Documents:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Documents");
                case ExplorerItemType.Downloads:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Downloads");
                case ExplorerItemType.Music:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Music");
                case ExplorerItemType.Videos:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.Videos");
                case ExplorerItemType.DrawObjects:
                    return (string)Application.Current.FindResource("ExplorerEditor.FavoriteName.DrawingObjects");
                case ExplorerItemType.Libraries:
                    // Libraries reuses the category caption instead of a FavoriteName resource.
                    return (string)Application.Current.FindResource("ExplorerEditor.Category.Library");

                // The names are now a brand name.
                case ExplorerItemType.CreativeCloud:
                    return "Adobe Creative Cloud";
                case ExplorerItemType.DropBox:
                    return "DropBox";
                case ExplorerItemType.OneDrive:
                    return "OneDrive";
                // Every enum member is handled above, so this is reached only for a value cast
                // from an undefined number.
                default:
                    return string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// Registry path utility class.
    /// </summary>
    internal class RegistryPath
    {
        #region [Const Registry Path]
        /// <summary>
        /// The trailing backslash lets a registry ID be appended directly to form the subkey path.
        /// </summary>
        internal static string FAVORITE_ENTRIES = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\Namespace\";
        /// <summary>
        /// Cloud providers and library group folders share this same CLSID root path.
        /// </summary>
        internal static string CLOUDPROVIDER_ENTRIES = @"Software\Classes\CLSID\";
        internal static string LIBRARY_GROUPFOLDER = @"Software\Classes\CLSID\";    
        #endregion
    }
}
