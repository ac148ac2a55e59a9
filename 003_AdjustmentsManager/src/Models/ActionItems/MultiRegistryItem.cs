using System.Collections.Generic;
using System.Linq;
using AdjustmentsManager.Model.Interface;

namespace AdjustmentsManager.Models.ActionItems
{
    /// <summary>
    /// Several registry values that hold the same setting; activated when all of them are.
    /// </summary>
    public class MultiRegistryItem : IRegistryItem
    {
        public List<SimpleRegistryItem> Entries { get; } = new List<SimpleRegistryItem>();

        public void addEntry(SimpleRegistryItem entry)
        {
            Entries.Add(entry);
        }

        public bool isActivated()
        {
            return Entries.Count > 0 && Entries.All(e => e.isActivated());
        }
    }
}
