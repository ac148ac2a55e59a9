using System.Collections.Generic;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// A named list of tweak entries within a category.
    /// </summary>
    public class AdjustmentSubcategory
    {
        public string Name { get; set; }
        public List<object> Members { get; set; }
    }
}
