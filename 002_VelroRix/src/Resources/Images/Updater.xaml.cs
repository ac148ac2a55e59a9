/*
 * Code-behind for a user control that, unlike the icon controls with brushes, only exposes a
 * command and its parameter as dependency properties, both defaulting to null, and loads its
 * markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelroRix.Resources.Images
{
    /// <summary>
    /// Interaction logic for Updater.xaml
    /// </summary>
    public partial class Updater : UserControl
    {
        /// <summary>
        /// Stores only ICommand values; an unset command reads back as null through the wrapper.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(Updater), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public ICommand Command
        {
            set => SetValue(CommandProperty, value);
            get => (ICommand)GetValue(CommandProperty);
        }

        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(Updater), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object CommandParameter
        {
            set => SetValue(CommandParameterProperty, value);
            get => GetValue(CommandParameterProperty);
        }

        /// <summary>
        /// The generated InitializeComponent builds the controls from Updater.xaml.
        /// </summary>
        public Updater()
        {
            InitializeComponent();
        }
    }
}
