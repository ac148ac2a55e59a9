/*
 * A user control that exposes two brushes, Color and MouseOverColor, as dependency properties that
 * markup, styles and bindings can set; the constructor loads its markup half.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FileFusion.View.Icons
{
    public partial class Computer : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Computer), new UIPropertyMetadata(null));
        /// <summary>
        /// Both registrations default to null, so each property reads null until it is assigned.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Computer), new UIPropertyMetadata(null));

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
            // The getter casts the stored value to Brush, so an unset property returns null.
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        public Computer()
        {
            InitializeComponent();
        }
    }
}
