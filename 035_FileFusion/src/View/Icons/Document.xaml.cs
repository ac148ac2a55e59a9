/*
 * Icon control whose code-behind only adds a Color brush property, listed under Common in the
 * designer's property grid.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for Document.xaml
    /// </summary>
    public partial class Document : UserControl
    {
        public Document()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default, so Color reads null until a brush is set locally, by a
        /// style or by a binding.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Document), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
