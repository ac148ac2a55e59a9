using FileFusion.Model.Enum;

namespace FileFusion.ViewModel.ViewModels
{
    /// <summary>
    /// Carries the target view and an optional parameter for it.
    /// </summary>
    public delegate void ViewChanged(View view, object parameter);
}
