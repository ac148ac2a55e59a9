/*
 * Code-behind for the periphery information control; it only loads its XAML layout, with no extra
 * logic.
 */
using System.Windows.Controls;

namespace PCFresh.View.Controls.SystemInformation
{
    /// <summary>
    /// Interaktionslogik für PeripheryInformationControl.xaml
    /// </summary>
    public partial class PeripheryInformationControl : UserControl
    {
        public PeripheryInformationControl()
        {
            InitializeComponent();
        }
    }
}
