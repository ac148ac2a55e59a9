/*
 * Partial code-behind for an icon user control that registers two brush dependency properties, a
 * normal colour and a mouse-over colour, and loads its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Interaction logic for AntiBrowserSpy.xaml
    /// </summary>
    public partial class AntiBrowserSpy : UserControl
    {
        /// <summary>
        /// Registered under the name Color with a null default, so an unset property reads back as
        /// null; the name must match the wrapper property for XAML to resolve it.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(AntiBrowserSpy), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            set => SetValue(ColorProperty, value);
            get => (Brush)GetValue(ColorProperty);
        }

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register(nameof(MouseOverColor), typeof(Brush), typeof(AntiBrowserSpy), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            set => SetValue(MouseOverColorProperty, value);
            get => (Brush)GetValue(MouseOverColorProperty);
        }

        public AntiBrowserSpy()
        {
            InitializeComponent();
        }
    }
}
