/*
 * Icon user control exposing Color and MouseOverColor as Brush dependency properties, shown under
 * the designer's Common category; beyond loading its XAML part it does nothing else.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Firefox.xaml
    /// </summary>
    public partial class Firefox : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Firefox), new UIPropertyMetadata(null));

        /// <summary>
        /// A second Brush slot, also null by default; nothing in this class reads it, so any hover
        /// effect lies outside this code-behind.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Firefox), new UIPropertyMetadata(null));

        public Firefox()
        {
            // Loads the XAML part, and named elements exist only after this call, so any setup
            // that touches them must follow it.
            InitializeComponent();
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
