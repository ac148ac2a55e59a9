/*
 * Code-behind for a user control holding one brush, Acolor, that starts white and raises
 * PropertyChanged on every assignment so anything observing it can refresh.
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
    public partial class arrow1 : UserControl, INotifyPropertyChanged
    {
        private System.Windows.Media.Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                _color = value;
                // The name passed must match the property exactly, or listeners will ignore the
                // notification.
                OnPropertyChanged("Acolor");
            }
        }
        public arrow1()
        {
            // Set before InitializeComponent, so the brush already exists when the markup loads.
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
