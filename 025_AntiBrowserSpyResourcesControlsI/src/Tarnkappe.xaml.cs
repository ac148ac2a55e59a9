/*
 * Icon user control that exposes Color and MouseOverColor as Brush dependency properties, visible
 * in the designer under Common, and otherwise only loads its XAML part.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Tarnkappe.xaml
    /// </summary>
    public partial class Tarnkappe : UserControl
    {
        /// <summary>
        /// The default metadata holds null, so the icon has no brush from this class until one is
        /// set elsewhere.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Tarnkappe), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Tarnkappe), new UIPropertyMetadata(null));

        public Tarnkappe()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            // Returns the effective value after WPF precedence, meaning a local value first, then
            // styles, then the null default.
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
