/*
 * A user control that exposes two Brush dependency properties, Color and MouseOverColor, which
 * hosts can set or bind. The CLR properties only wrap GetValue and SetValue on the static
 * registrations.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelriTec.Models.Hardware;

namespace PCFresh.View.Icons
{
    /// <summary>
    /// Interaction logic for AutostartIcon.xaml
    /// </summary>
    public partial class AutostartIcon : UserControl
    {

        #region Dependencyproperty declaration

        /// <summary>
        /// Registered under the name "Color" with a null default, so the getter returns null until
        /// a brush is assigned.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(AutostartIcon), new UIPropertyMetadata(null));
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(AutostartIcon), new UIPropertyMetadata(null));
        #endregion


        #region defininition of dependencyprories


        #region Color definition
        /// <summary>
        /// Category and Browsable list the property under "Common" in a designer's property grid.
        /// </summary>
        [Category("Common")]
        [Browsable(true)]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion


        #region MouseOverColor definition
        /// <summary>
        /// Like Color, this defaults to null until a brush is set.
        /// </summary>
        [Category("Common")]
        [Browsable(true)]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        #endregion
        
        
        #endregion


        public AutostartIcon()
        {
            InitializeComponent();
        }
    }
}
