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
    /// Interaction logic for HDD.xaml
    /// </summary>
    public partial class HDD : UserControl
    {
        public HDD()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null default, so Color reads null until a brush is set locally, by a style or by a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(HDD), new PropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
