using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiUtils
{
    /// <summary>
    /// An underlined text that raises Click when it is clicked.
    /// </summary>
    public class Link : TextBlock
    {
        public Link()
        {
            Cursor = Cursors.Hand;
            TextDecorations = System.Windows.TextDecorations.Underline;
            MouseLeftButtonUp += (sender, e) => Click?.Invoke(this, e);
        }

        public event MouseButtonEventHandler Click;
    }
}
