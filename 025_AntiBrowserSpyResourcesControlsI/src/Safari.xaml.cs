/*
 * Icon user control carrying two brush settings, Color and MouseOverColor, as WPF dependency
 * properties so they can be set from markup, styles or bindings; no other behaviour sits in the
 * code-behind.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Safari.xaml
    /// </summary>
    public partial class Safari : UserControl
    {
        /// <summary>
        /// Null by default with no change callback; reading Color before any assignment returns
        /// null rather than a fallback brush.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Safari), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Safari), new UIPropertyMetadata(null));

        public Safari()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            // Setting the value through SetValue lets bindings and style triggers act on it, which
            // a plain field could not.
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
