/*
 * Delegate signature for announcing a view switch with an optional parameter.
 */
using FileFusion.Model.Enum;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    public delegate void ViewChanged(View view, object parameter);
}
