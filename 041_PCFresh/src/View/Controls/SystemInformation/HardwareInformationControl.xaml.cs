/*
 * Code-behind for the hardware information control; it only loads its XAML layout, with no extra
 * logic.
 */
using System.Windows.Controls;

namespace PCFresh.View.Controls.SystemInformation
{
    /// <summary>
    /// Interaktionslogik für HardwareInformationControl.xaml
    /// </summary>
    public partial class HardwareInformationControl : UserControl
    {
        public HardwareInformationControl()
        {
            InitializeComponent();
        }
    }
}
