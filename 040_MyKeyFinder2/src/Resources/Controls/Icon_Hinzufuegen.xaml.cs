/*
 * Code-behind for the Icon_Hinzufuegen user control; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Icon_Hinzufuegen.xaml
    /// </summary>
    public partial class Icon_Hinzufuegen : UserControl
    {
        public Icon_Hinzufuegen()
        {
            InitializeComponent();
        }
    }
}
