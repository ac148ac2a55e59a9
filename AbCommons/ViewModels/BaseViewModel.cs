using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AbCommons.ViewModels
{
    /// <summary>
    /// Base of the view models and bindable models: property change notification.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and notifies when the value changed; returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            InvokePropertyChanged(propertyName);
            return true;
        }
    }
}
