/*
 * Icon control whose code-behind only adds a Color brush property, shown under Common in the
 * designer's property grid.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for DoubleDocument.xaml
    /// </summary>
    public partial class DoubleDocument : UserControl
    {
        public DoubleDocument()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, so Color stays null until a brush is assigned directly, through a
        /// style or through a binding.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(DoubleDocument), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
