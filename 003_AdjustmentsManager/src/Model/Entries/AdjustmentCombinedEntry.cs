using AdjustmentsManager.Models.ActionItems;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// A tweak made of several different registry values (e.g. switch, user name, password), each
    /// set by its own field.
    /// </summary>
    public class AdjustmentCombinedEntry : AdjustmentEntry
    {
        public AdjustmentCombinedEntry()
        {
            RegistryItem = new CombinedRegistryItem();
        }
    }
}
