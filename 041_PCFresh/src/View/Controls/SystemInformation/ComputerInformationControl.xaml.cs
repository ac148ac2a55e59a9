/*
 * Code-behind for the computer information control; it only loads its XAML layout, with no extra
 * logic.
 */
using System.Windows.Controls;

namespace PCFresh.View.Controls.SystemInformation
{
    /// <summary>
    /// Interaktionslogik für ComputerInformationControl.xaml
    /// </summary>
    public partial class ComputerInformationControl : UserControl
    {
        public ComputerInformationControl()
        {
            InitializeComponent();
        }
    }
}
