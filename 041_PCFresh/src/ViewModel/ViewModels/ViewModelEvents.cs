/*
 * Handler signature carrying the target View, a fullscreen flag and any object parameter.
 */
namespace PCFresh.ViewModel.ViewModels
{
    public delegate void ViewChanged(View view, bool fullscreen, object parameter);
}
