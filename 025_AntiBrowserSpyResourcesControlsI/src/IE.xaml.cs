/*
 * Icon user control with Color and MouseOverColor brush dependency properties; unlike the null
 * registration default, Color starts as black because the constructor assigns it after loading the
 * XAML part.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for IE.xaml
    /// </summary>
    public partial class IE : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(IE), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(IE), new UIPropertyMetadata(null));

        public IE()
        {
            InitializeComponent();
            // A local value, so it outranks style setters and inherited values; attributes in
            // markup where the control is used are applied after the constructor and override it.
            Color = Brushes.Black;
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        [Browsable(true)]
        [Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
