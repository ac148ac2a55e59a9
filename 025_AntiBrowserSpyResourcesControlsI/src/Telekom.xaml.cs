/*
 * Icon user control holding two brushes, Color and MouseOverColor, in dependency properties that
 * markup, styles or bindings can assign; the code-behind contains nothing beyond these and loading
 * the XAML part.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Telekom.xaml
    /// </summary>
    public partial class Telekom : UserControl
    {
        /// <summary>
        /// Null default with no callback, so changing the brush runs no code here and an unset
        /// brush reads as null.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Telekom), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Telekom), new UIPropertyMetadata(null));

        public Telekom()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            // Bindings and styles write through SetValue without calling this setter, so checks
            // placed here would be bypassed.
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
