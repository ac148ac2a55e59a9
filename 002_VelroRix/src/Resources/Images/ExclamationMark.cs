/*
 * Builds a WPF user control from its paired markup and exposes a normal brush and a mouse-over
 * brush as dependency properties. Both start as null, so the control can be recoloured by setting
 * or binding either brush.
 */
namespace VelroRix.Resources.Images
{
    /// <summary>
    /// ExclamationMark.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExclamationMark : System.Windows.Controls.UserControl
    {
        public ExclamationMark()
        {
            // Loads the markup paired with this partial class; named child elements are only ready
            // after this call.
            this.InitializeComponent();
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public System.Windows.Media.Brush Color
        {
            get { return (System.Windows.Media.Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        public static System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Brush), typeof(ExclamationMark), new System.Windows.UIPropertyMetadata(null));


        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public System.Windows.Media.Brush MouseOverColor
        {
            get { return (System.Windows.Media.Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        /// <summary>
        /// Owner is this class and the name matches the wrapper, which markup needs to resolve the
        /// property; the default is null.
        /// </summary>
        public static System.Windows.DependencyProperty MouseOverColorProperty = System.Windows.DependencyProperty.Register("MouseOverColor", typeof(System.Windows.Media.Brush), typeof(ExclamationMark), new System.Windows.UIPropertyMetadata(null));
    }
}
