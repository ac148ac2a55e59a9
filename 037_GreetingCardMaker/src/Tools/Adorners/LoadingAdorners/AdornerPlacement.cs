namespace GreetingCardMaker.Tools.Adorners.LoadingAdorners
{
    /// <summary>
    /// Determines where an adorner will be placed in relation to the element.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Draw the element within the bounds of the underlying element.
        /// </summary>
        Inside,

        /// <summary>
        /// Draw the element outside the bounds of the underlying element.
        /// </summary>
        Outside
    }
}
