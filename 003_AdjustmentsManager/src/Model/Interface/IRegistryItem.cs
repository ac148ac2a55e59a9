/*
 * Requires an item to report whether it is activated.
 */
namespace AdjustmentsManager.Model.Interface
{
    public interface IRegistryItem
    {
        bool isActivated();
    }
}
