using System.Windows.Controls;
using System.Windows.Media;

namespace Backup.View.Controls
{
    /// <summary>
    /// The plain surface behind a job tile.
    /// </summary>
    public class ButtonBackground : Border
    {
        public ButtonBackground()
        {
            Background = new SolidColorBrush(Color.FromRgb(0xF2, 0xF2, 0xF2));
            BorderBrush = Brushes.LightGray;
            BorderThickness = new System.Windows.Thickness(1);
        }
    }
}
