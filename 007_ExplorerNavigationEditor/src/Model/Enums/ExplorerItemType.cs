namespace ExplorerNavigationEditor.Model.Enums
{
    /// <summary>
    ///  Explorer Item Type.
    /// </summary>
    public enum ExplorerItemType
    {
        /// <summary>
        /// Images of the favorite list.
        /// </summary>
        Images,

        /// <summary>
        /// Desktop of the favorite list.
        /// </summary>
        Desktop,

        /// <summary>
        /// Vidoes of the favorite list.
        /// </summary>
        Videos,

        /// <summary>
        /// Documents of the favorite list.
        /// </summary>
        Documents,

        /// <summary>
        /// Music of the favorite list.
        /// </summary>
        Music,

        /// <summary>
        /// Drawing objects of the favorite list.
        /// </summary>
        DrawObjects,

        /// <summary>
        /// Downloads of the favorite list.
        /// </summary>
        Downloads,

        /// <summary>
        /// OneDrive item of the favorite list.
        /// </summary>
        OneDrive,

        /// <summary>
        /// DropBox item of the favorite list.
        /// </summary>
        DropBox,

        /// <summary>
        /// Libraries item.
        /// </summary>
        Libraries,

        /// <summary>
        /// CreativeCloud item.
        /// </summary>
        CreativeCloud,
    }
}
