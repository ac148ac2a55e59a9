/*
 * Icon user control that holds two brushes, Color and MouseOverColor, in WPF dependency properties
 * so markup, styles and bindings can set them; the class itself holds no drawing or hover logic.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Chrome.xaml
    /// </summary>
    public partial class Chrome : UserControl
    {
        /// <summary>
        /// Null default and no change callback: until a brush is assigned the value is null, and
        /// assigning one runs no code in this class.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Chrome), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Chrome), new UIPropertyMetadata(null));

        public Chrome()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            // The cast cannot fail, because registration limits stored values to Brush or null.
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
