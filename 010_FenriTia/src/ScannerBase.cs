using System.Windows;
using System.ComponentModel;

namespace FenriTia
{
    public class ScannerBase : INotifyPropertyChanged
    {
        /// <summary>
        ///     The PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        public void NotifyPropertyChanged(string propertyName)
        {
            // Blank names are ignored. In WPF an empty name would mean every property changed, so
            // it cannot be sent by accident.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return;
            }

            // Null when nothing is bound yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
