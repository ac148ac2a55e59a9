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
    /// Interaction logic for Harddisk.xaml
    /// </summary>
    public partial class Harddisk : UserControl
    {
        public Harddisk() 
        {
            InitializeComponent();
        }

        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Harddisk), new UIPropertyMetadata(null));
        /// <summary>
        /// MouseOverColor is only stored here; this code-behind has no mouse handling of its own.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Harddisk), new UIPropertyMetadata(null));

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
