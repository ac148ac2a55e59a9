using System.Collections.Generic;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// A part of a path or registry key that the search passes over, while it is checked.
    /// </summary>
    public class SearchException
    {
        public bool IsChecked { get; set; }

        public string Text { get; set; }

        /// <summary>The exceptions a new installation starts with: none.</summary>
        public static List<SearchException> FromStd()
        {
            return new List<SearchException>();
        }
    }
}
