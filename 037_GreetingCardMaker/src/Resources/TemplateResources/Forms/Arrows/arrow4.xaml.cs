/*
 * Exposes one brush property, Acolor, starting white, whose setter reports changes through
 * INotifyPropertyChanged so anything observing this control stays in step.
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
    public partial class arrow4 : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                _color = value;
                // Renaming the property without updating this string silently breaks change
                // notification.
                OnPropertyChanged("Acolor");
            }
        }
        public arrow4()
        {
            // Assigned ahead of InitializeComponent so the default is in place before the markup
            // is built.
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
