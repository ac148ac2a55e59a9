/*
 * Code-behind that only loads the message box markup; callers supply its data context.
 */
using System.Windows.Controls;

namespace AbGui.Controls.Dialogs.AbMessageBox.View
{
    /// <summary>
    /// Interaction logic for AbMessageBoxControl.xaml
    /// </summary>
    public partial class AbMessageBoxControl : UserControl
    {
        public AbMessageBoxControl()
        {
            InitializeComponent();
        }
    }
}
