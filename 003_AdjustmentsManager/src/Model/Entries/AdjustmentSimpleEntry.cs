using AdjustmentsManager.Models.ActionItems;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// A tweak over one registry value, or over one bit of the user preferences mask.
    /// </summary>
    public class AdjustmentSimpleEntry : AdjustmentEntry
    {
        /// <summary>
        /// Writes the value; a mask bit takes a bool.
        /// </summary>
        public void change(object value)
        {
            if (RegistryItem is RegistryMaskItem maskItem)
            {
                maskItem.setValue((bool)value);
            }
            else
            {
                ((SimpleRegistryItem)RegistryItem).CurrentValue = value;
            }
            InvokePropertyChanged(nameof(IsActive));
        }
    }
}
