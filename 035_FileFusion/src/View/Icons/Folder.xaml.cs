/*
 * Icon control carrying two brush dependency properties, Color and MouseOverColor, both listed
 * under Common in the designer; neither has a default brush.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for Folder.xaml
    /// </summary>
    public partial class Folder : UserControl
    {
        public Folder()
        {
            InitializeComponent();
        }

        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Folder), new UIPropertyMetadata(null));
        /// <summary>
        /// MouseOverColor is only stored here; this code-behind attaches no mouse handling of its
        /// own.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Folder), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
