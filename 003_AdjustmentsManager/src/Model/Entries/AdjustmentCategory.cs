using System.Collections.Generic;
using AdjustmentsManager.Model.Interface;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// A group of tweaks: its members are subcategories.
    /// </summary>
    public class AdjustmentCategory : IAdjustmentCategory
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<object> Members { get; set; }
    }
}
