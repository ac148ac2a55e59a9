using System.ComponentModel;

namespace IndexDatFileDeleter.ViewModel
{
    /// <summary>
    /// Typed variant that also raises property change events. The attributes hide Model from the
    /// designer's property grid and mark it as not for binding.
    /// </summary>
    public interface IViewModel<TModel> : IViewModel, INotifyPropertyChanged
    {
        [System.ComponentModel.Browsable(false)]
        [Bindable(false)]
        TModel Model { get; set; }
    }

    /// <summary>
    /// What every view model of the program is.
    /// </summary>
    public interface IViewModel
    {
    }
}
