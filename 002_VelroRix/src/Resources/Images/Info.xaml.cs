/*
 * Code-behind for an icon user control built from four dependency properties: Color and
 * MouseOverColor brushes, and a Command with its CommandParameter, each with a null default.
 * Values are set from markup or code through SetValue, and the constructor loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : UserControl
    {
        /// <summary>
        /// The DependencyProperty key is static, so one registration serves every Info instance
        /// while each instance keeps its own value.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(Info), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            set => SetValue(ColorProperty, value);
            get => (Brush)GetValue(ColorProperty);
        }

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register(nameof(MouseOverColor), typeof(Brush), typeof(Info), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            set => SetValue(MouseOverColorProperty, value);
            get => (Brush)GetValue(MouseOverColorProperty);
        }

        /// <summary>
        /// The registration type ICommand means only objects implementing that interface can be
        /// stored here.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(Info), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public ICommand Command
        {
            set => SetValue(CommandProperty, value);
            get => (ICommand)GetValue(CommandProperty);
        }

        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(Info), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object CommandParameter
        {
            set => SetValue(CommandParameterProperty, value);
            get => GetValue(CommandParameterProperty);
        }

        public Info()
        {
            // Loads the compiled markup; without this call none of the XAML content would be
            // created.
            InitializeComponent();
        }
    }
}
