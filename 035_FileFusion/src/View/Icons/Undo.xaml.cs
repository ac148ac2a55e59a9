/*
 * A user control that exposes a Brush through a Color dependency property, which markup and
 * bindings can set; the constructor loads the control's markup half.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    public partial class Undo : UserControl
    {
        /// <summary>
        /// The default value is null, so Color reads null until it is assigned.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Undo), new UIPropertyMetadata(null));

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Undo()
        {
            InitializeComponent();
        }
    }
}
