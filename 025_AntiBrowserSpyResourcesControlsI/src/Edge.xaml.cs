/*
 * Icon user control whose only state is two brushes, Color and MouseOverColor, kept in WPF
 * dependency properties so the XAML part, styles or bindings can supply them.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for Edge.xaml
    /// </summary>
    public partial class Edge : UserControl
    {
        /// <summary>
        /// Defaults to null, and there is no property-changed callback, so setting a brush triggers
        /// nothing here.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Brush), typeof(Edge), new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor",
            typeof(Brush), typeof(Edge), new UIPropertyMetadata(null));

        public Edge()
        {
            InitializeComponent();
        }
        
        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            // Bindings and styles call SetValue directly and bypass this wrapper, so logic added
            // here would not always run.
            set { SetValue(ColorProperty, value); }
        }
        [Browsable(true)]
        [Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
