/*
 * Code-behind for the Icon_Drucken user control; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Icon_Drucken.xaml
    /// </summary>
    public partial class Icon_Drucken : UserControl
    {
        public Icon_Drucken()
        {
            InitializeComponent();
        }
    }
}
