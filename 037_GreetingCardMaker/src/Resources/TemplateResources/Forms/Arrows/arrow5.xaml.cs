/*
 * Code-behind keeping a brush, Acolor, that is white by default and announcing each assignment to
 * PropertyChanged subscribers by name.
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
    public partial class arrow5 : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                // Null is accepted and stored as is, and the event still fires.
                _color = value;
                OnPropertyChanged("Acolor");
            }
        }
        public arrow5()
        {
            Acolor = Brushes.White;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The ?. operator reads the event field once and avoids a null reference when nobody
            // has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
