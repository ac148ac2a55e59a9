using AbCommons.ViewModels;

namespace AntiBrowserSpyLibrary.Utils
{
    /// <summary>
    /// Base of the bindable classes (InvokePropertyChanged).
    /// </summary>
    public class ViewModelBase : BaseViewModel
    {
    }
}
