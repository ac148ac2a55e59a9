/*
 * Supplies the control with one observable brush, Acolor, which defaults to white and signals
 * every assignment through INotifyPropertyChanged.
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
    public partial class arrow6 : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                // Stored first, then announced, so a handler reading Acolor during the event gets
                // this value.
                _color = value;
                OnPropertyChanged("Acolor");
            }
        }
        public arrow6()
        {
            // Runs with no listeners attached yet, so only the stored value matters here.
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
