/*
 * Base class that lets derived objects raise PropertyChanged for a named property; nothing is
 * raised when no handler is attached.
 */
using System.ComponentModel;

namespace GreetingCardMaker.Common
{
    public abstract class Notifyer: INotifyPropertyChanged
    {
        //INotifyPropertyChanged--------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propretyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propretyName));
        }
    }
}
