namespace GuiUtils
{
    public static class ListExtensions
    {
        /// <summary>
        /// The items as one line: "a, b, c".
        /// </summary>
        public static string ListToText(this string[] items) => string.Join(", ", items);
    }
}
