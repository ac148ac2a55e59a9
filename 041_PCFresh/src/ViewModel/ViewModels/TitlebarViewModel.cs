/*
 * Holds the window title as a bindable string. The setter assigns it and raises a Title change
 * notification even when the value is unchanged.
 */
using AbCommons.ViewModels;

namespace PCFresh.ViewModel.ViewModels
{
    public class TitlebarViewModel: BaseViewModel
    {
        private string _title;

        public TitlebarViewModel()
        {
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                this._title = value;
                InvokePropertyChanged("Title");
            }
        }
    }
}
