using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for SongIcon.xaml
    /// </summary>
    public partial class SongIcon : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout; the control has no logic.
        /// </summary>
        public SongIcon()
        {
            InitializeComponent();
        }
    }
}
