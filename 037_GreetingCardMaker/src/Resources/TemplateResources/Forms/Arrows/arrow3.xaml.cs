/*
 * Gives the control an observable brush, Acolor, initialised to white; every set stores the brush
 * and then notifies subscribers by property name.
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
    public partial class arrow3 : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                _color = value;
                // Raised after the field is updated, so handlers reading Acolor see the new brush.
                OnPropertyChanged("Acolor");
            }
        }
        public arrow3()
        {
            Acolor = Brushes.White;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
