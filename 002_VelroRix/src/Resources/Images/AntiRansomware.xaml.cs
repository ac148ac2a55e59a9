/*
 * Code-behind for an icon user control whose state lives entirely in four dependency properties: a
 * brush, a mouse-over brush, a command and a command parameter. Values come in through XAML,
 * styles or bindings and are read back through the CLR wrappers, and InitializeComponent in the
 * constructor loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Interaction logic for AntiRansomware.xaml
    /// </summary>
    public partial class AntiRansomware : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(AntiRansomware), new UIPropertyMetadata(null));

        /// <summary>
        /// Browsable with the category Common lists the property in the designer's property grid
        /// under that group.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            set => SetValue(ColorProperty, value);
            get => (Brush)GetValue(ColorProperty);
        }

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register(nameof(MouseOverColor), typeof(Brush), typeof(AntiRansomware), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            set => SetValue(MouseOverColorProperty, value);
            get => (Brush)GetValue(MouseOverColorProperty);
        }

        /// <summary>
        /// The getter casts to ICommand; with nothing set it returns the null default, so readers
        /// must allow for a missing command.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(AntiRansomware), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public ICommand Command
        {
            set => SetValue(CommandProperty, value);
            get => (ICommand)GetValue(CommandProperty);
        }

        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(AntiRansomware), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object CommandParameter
        {
            set => SetValue(CommandParameterProperty, value);
            get => GetValue(CommandParameterProperty);
        }

        public AntiRansomware()
        {
            // Must run before any element named in the markup is touched, since the generated
            // method is what creates them.
            InitializeComponent();
        }
    }
}
