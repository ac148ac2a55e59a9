using System.Collections.Generic;
using AdjustmentsManager.Model.Interface;

namespace AdjustmentsManager.Models.ActionItems
{
    /// <summary>
    /// Different registry values that make up one setting, by position; the item at 0 is the one
    /// that switches it on.
    /// </summary>
    public class CombinedRegistryItem : IRegistryItem
    {
        public Dictionary<int, SimpleRegistryItem> Items { get; } = new Dictionary<int, SimpleRegistryItem>();

        public bool isActivated()
        {
            return Items.TryGetValue(0, out SimpleRegistryItem first) && first.isActivated();
        }
    }
}
