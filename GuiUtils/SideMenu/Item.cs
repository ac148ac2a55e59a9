using System.Windows.Controls;

namespace GuiUtils.SideMenu
{
    /// <summary>
    /// An entry of a side menu.
    /// </summary>
    public class Item : Button
    {
        public string Text
        {
            get => Content as string;
            set => Content = value;
        }
    }
}
