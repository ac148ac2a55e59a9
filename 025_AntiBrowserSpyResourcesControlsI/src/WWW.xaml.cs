using System.Windows.Controls;
using System.Windows;

namespace AntiBrowserSpyResources.Controls.Icons
{
    /// <summary>
    /// Interaction logic for WWW.xaml
    /// </summary>
    public partial class Www : UserControl
    {
        /// <summary>
        /// This icon registers no Color or MouseOverColor, so those brushes cannot be set on it.
        /// </summary>
        public Www()
        {
            InitializeComponent();
        }
    }
}
