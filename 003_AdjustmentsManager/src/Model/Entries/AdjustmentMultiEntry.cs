using AdjustmentsManager.Models.ActionItems;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// A tweak that writes the same setting to several registry values.
    /// </summary>
    public class AdjustmentMultiEntry : AdjustmentEntry
    {
        public AdjustmentMultiEntry()
        {
            RegistryItem = new MultiRegistryItem();
        }

        /// <summary>
        /// true or false switches every value to its activated or deactivated state; any other value
        /// is written to all of them as it is.
        /// </summary>
        public void change(object value)
        {
            foreach (SimpleRegistryItem entry in ((MultiRegistryItem)RegistryItem).Entries)
            {
                entry.CurrentValue = value is bool activate ? entry.Values[activate ? 1 : 0] : value;
            }
            InvokePropertyChanged(nameof(IsActive));
        }
    }
}
