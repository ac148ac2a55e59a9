/*
 * Builds a WPF user control from its paired markup and stores a normal brush, a mouse-over brush,
 * a command and a command parameter as dependency properties. All start as null and live in the
 * dependency property system, so bindings, styles and triggers can set them.
 */
namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Update.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Update : System.Windows.Controls.UserControl
    {
        public Update()
        {
            // Loads the paired markup before the instance is used; named child elements exist only
            // after this call.
            this.InitializeComponent();
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public System.Windows.Media.Brush Color
        {
            // Only forwards to GetValue, because bindings and styles reach the registered property
            // directly, so logic added to this wrapper would not always run.
            get { return (System.Windows.Media.Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        public static System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Brush), typeof(Update), new System.Windows.UIPropertyMetadata(null));


        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public System.Windows.Media.Brush MouseOverColor
        {
            get { return (System.Windows.Media.Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        public static System.Windows.DependencyProperty MouseOverColorProperty = System.Windows.DependencyProperty.Register("MouseOverColor", typeof(System.Windows.Media.Brush), typeof(Update), new System.Windows.UIPropertyMetadata(null));


        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public static System.Windows.DependencyProperty CommandProperty = System.Windows.DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(Update), new System.Windows.UIPropertyMetadata(null));


        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Common")]
        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        /// <summary>
        /// Typed as object with a null default, so any value can go with the command; a duplicate
        /// registration of this name on this owner would throw.
        /// </summary>
        public static System.Windows.DependencyProperty CommandParameterProperty = System.Windows.DependencyProperty.Register("CommandParameter", typeof(object), typeof(Update), new System.Windows.UIPropertyMetadata(null));
    }
}
