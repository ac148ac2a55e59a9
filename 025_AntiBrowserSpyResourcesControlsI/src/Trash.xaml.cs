/*
 * Icon user control exposing Color and MouseOverColor as Brush dependency properties for markup,
 * styles or bindings, shown in the designer's Common category; it has no further logic.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Trash.xaml
    /// </summary>
    public partial class Trash : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Trash), new UIPropertyMetadata(null));

        /// <summary>
        /// Also defaults to null with no callback; this class never reads the value itself.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Trash), new UIPropertyMetadata(null));

        public Trash()
        {
            // Must run before anything touches elements declared in the XAML part, since they are
            // created here.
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
