using AbCommons.Helper;
using AbCommons.ViewModels;
using AdjustmentsManager.Model.Enum;
using AdjustmentsManager.Model.Interface;

namespace AdjustmentsManager.Model.Entries
{
    /// <summary>
    /// One tweak: its text, the control it is shown with, whether it needs a restart, the Windows
    /// versions it doesn't suit, and the registry item it reads and changes.
    /// </summary>
    public abstract class AdjustmentEntry : BaseViewModel
    {
        public string Description { get; set; }
        public WindowsVersion[] InCompatibility { get; set; }
        public InteractionBehaviour InteractionBehaviour { get; set; }
        public bool MustRestart { get; set; }
        public IRegistryItem RegistryItem { get; set; }

        public bool IsActive => RegistryItem != null && RegistryItem.isActivated();
    }
}
