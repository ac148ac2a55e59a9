/*
 * Code-behind for the Icon_Loschen user control; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Icon_Loschen.xaml
    /// </summary>
    public partial class Icon_Loschen : UserControl
    {
        public Icon_Loschen()
        {
            InitializeComponent();
        }
    }
}
