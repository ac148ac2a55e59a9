namespace GreetingCardMaker.Tools.DragDrop
{
    /// <summary>
    /// Represents the state of the current drag/drop operation.
    /// </summary>
    public enum DropState
    {
        /// <summary>
        /// Indicates that the current drag operation can result in a drop on the target element.
        /// </summary>
        CanDrop,

        /// <summary>
        /// Indicates that the current drag operation CANNOT drop on the target element.
        /// </summary>
        CannotDrop
    }
}
