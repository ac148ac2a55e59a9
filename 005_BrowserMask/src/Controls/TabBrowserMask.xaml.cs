/*
 * Code-behind that only loads the tab's markup-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace BrowserMask.Controls
{
    public partial class TabBrowserMask : UserControl
    {
        public TabBrowserMask()
        {
            InitializeComponent();
        }
    }
}
