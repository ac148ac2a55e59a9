/*
 * Exposes one brush property, Acolor, for this user control and raises PropertyChanged on every
 * assignment so listeners see each new brush.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace GreetingCardMaker.Resources.TemplateResources.Forms.Stars
{
    /// <summary>
    /// Interaction logic for star1.xaml
    /// </summary>
    public partial class star1 : UserControl, INotifyPropertyChanged
    {
        //data members
        private Brush _color;

        /// <summary>
        /// default constructor
        /// </summary>
        public star1()
        {
            // Set before InitializeComponent so the brush is already white when the markup loads.
            Acolor = Brushes.White;
            InitializeComponent();
        }

        public Brush Acolor
        {
            get { return _color; }
            set
            {
                _color = value;
                // Fires even for an unchanged or null brush; the string must match the property
                // name exactly.
                OnPropertyChanged("Acolor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
