/*
 * Icon user control whose code-behind only loads its XAML part and registers two Brush dependency
 * properties, Color and MouseOverColor, listed as browsable under the Common category.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Opera.xaml
    /// </summary>
    public partial class Opera : UserControl
    {
        /// <summary>
        /// Registered with no default brush and no callback, so the value stays null until markup,
        /// a style or a binding sets it.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Opera), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Opera), new UIPropertyMetadata(null));

        public Opera()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            // Stores the value through the dependency property system rather than a field, so
            // bindings and change notification keep working.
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
