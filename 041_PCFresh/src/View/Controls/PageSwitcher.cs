using System.Windows.Controls;
using PCFresh.View.Views;

namespace PCFresh.View.Controls
{
    /// <summary>
    /// The main window's page area: shows one page at a time.
    /// </summary>
    public class PageSwitcher : ContentControl
    {
        public void ShowPage(PageBase page)
        {
            Content = page;
        }
    }
}
