/*
 * Backs this user control with one observable brush, Acolor, which starts as a solid colour parsed
 * from a hex string rather than white and notifies subscribers on every assignment.
 */
using AbCommons.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GreetingCardMaker.Resources.TemplateResources.Forms.TemplateEditableForms
{
    public partial class babygirafferedcircle : UserControl, INotifyPropertyChanged
    {
        private Brush _color;
        public System.Windows.Media.Brush Acolor
        {
            get { return _color; }
            set
            {
                _color = value;
                // Fires even when the same brush is reassigned.
                OnPropertyChanged("Acolor");
            }
        }
        public babygirafferedcircle()
        {

            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();

            // ConvertFromString takes #RRGGBB text and returns object, hence the cast; malformed
            // text would throw during construction, before InitializeComponent runs.
            Acolor = (System.Windows.Media.Brush)converter.ConvertFromString("#E5621D");
            InitializeComponent();

        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
