/*
 * Icon control whose code-behind only adds a Color brush property, listed under Common in the
 * designer's property grid.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for Winner.xaml
    /// </summary>
    public partial class Winner : UserControl
    {
        public Winner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to the shared Brushes.Yellow, so an unset Color reads yellow rather than null.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Winner), new UIPropertyMetadata(Brushes.Yellow));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
