/*
 * Code-behind for an icon user control that carries no logic of its own: it registers four
 * dependency properties, two brushes plus a command and its parameter, for outside code or markup
 * to fill, and loads its XAML on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Interaction logic for Eye.xaml
    /// </summary>
    public partial class Eye : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(Eye), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            set => SetValue(ColorProperty, value);
            get => (Brush)GetValue(ColorProperty);
        }

        /// <summary>
        /// Separate from Color, so the two brushes can be set independently; each starts as null
        /// until something assigns it.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register(nameof(MouseOverColor), typeof(Brush), typeof(Eye), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            set => SetValue(MouseOverColorProperty, value);
            get => (Brush)GetValue(MouseOverColorProperty);
        }

        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(Eye), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public ICommand Command
        {
            set => SetValue(CommandProperty, value);
            get => (ICommand)GetValue(CommandProperty);
        }

        /// <summary>
        /// The parameter is stored independently of Command and is not checked against it; a null
        /// parameter is allowed.
        /// </summary>
        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(Eye), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object CommandParameter
        {
            set => SetValue(CommandParameterProperty, value);
            get => GetValue(CommandParameterProperty);
        }

        public Eye()
        {
            // Generated from Eye.xaml at build time; it connects the markup to this partial class.
            InitializeComponent();
        }
    }
}
