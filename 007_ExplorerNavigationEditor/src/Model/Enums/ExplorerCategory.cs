namespace ExplorerNavigationEditor.Model.Enums
{

    /// <summary>
    /// Explorer category
    /// </summary>
    public enum ExplorerCategory
    {
        /// <summary>
        /// Element of Favorites
        /// </summary>
        Favourites,
        /// <summary>
        /// Element of CloudProvider
        /// </summary>
        CloudProvider,
        /// <summary>
        /// Element of GroupFolder
        /// </summary>
        GroupFolder,
    }
}
