using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Running.xaml
    /// </summary>
    public partial class Running : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML markup; there is no other behaviour.
        /// </summary>
        public Running()
        {
            InitializeComponent();
        }
    }
}
