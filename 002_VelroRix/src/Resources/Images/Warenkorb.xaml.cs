/*
 * Code-behind for a WPF user control that exposes five dependency properties, namely two brushes,
 * a command with its parameter and extra content, all defaulting to null. The properties are plain
 * wrappers over GetValue and SetValue, so their values live in the WPF property system and can be
 * set through bindings, styles or XAML; the control adds no logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

namespace VelroRix.Resources.Images {
    /// <summary>
    /// Interaction logic for Warenkorb.xaml
    /// </summary>
    public partial class Warenkorb : UserControl {
        /// <summary>
        /// Registered on the Warenkorb type with null defaults and no change callbacks, so setting
        /// a value triggers nothing in this code-behind; any effect comes from whatever reads the
        /// property.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Warenkorb), new UIPropertyMetadata(null));
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Warenkorb), new UIPropertyMetadata(null));
        public static DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(Warenkorb), new UIPropertyMetadata(null));
        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(Warenkorb), new UIPropertyMetadata(null));
        public static DependencyProperty AdditionalContentProperty = DependencyProperty.Register("AdditionalContent", typeof(object), typeof(Warenkorb), new UIPropertyMetadata(null));

        /// <summary>
        /// InitializeComponent loads the paired XAML and must run before any element from that
        /// markup is used.
        /// </summary>
        public Warenkorb() {
            this.InitializeComponent();

        }
        /// <summary>
        /// Browsable and Category place these properties in the designer's property grid under
        /// Common.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public ICommand Command {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object CommandParameter {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public object AdditionalContent {
            get { return (object)GetValue(AdditionalContentProperty); }
            set { SetValue(AdditionalContentProperty, value); }
        }
    }
}
