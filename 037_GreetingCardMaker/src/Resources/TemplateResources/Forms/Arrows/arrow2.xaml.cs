/*
 * Holds a single brush, Acolor, for this user control, defaulting to white and reporting each
 * change through INotifyPropertyChanged.
 */
using AbCommons.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GreetingCardMaker.Resources.TemplateResources.Forms.Arrows
{
    public partial class arrow2 : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                // There is no equality check, so assigning the same brush again still raises the
                // event.
                _color = value;
                OnPropertyChanged("Acolor");
            }
        }
        public arrow2()
        {
            // No handler can be subscribed yet, so this first notification does nothing beyond
            // storing the brush.
            Acolor = Brushes.White;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
