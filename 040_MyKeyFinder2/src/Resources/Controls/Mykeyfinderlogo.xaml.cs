/*
 * Code-behind for the Mykeyfinderlogo user control; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Mykeyfinderlogo.xaml
    /// </summary>
    public partial class Mykeyfinderlogo : UserControl
    {
        public Mykeyfinderlogo()
        {
            InitializeComponent();
        }
    }
}
