using System.Windows;
using System.Windows.Controls;

namespace GuiUtils
{
    /// <summary>
    /// A running progress bar that is shown between Start and Stop.
    /// </summary>
    public class Loader : ProgressBar
    {
        public Loader()
        {
            IsIndeterminate = true;
            Height = 6;
            Visibility = Visibility.Collapsed;
        }

        public void Start() => Visibility = Visibility.Visible;

        public void Stop() => Visibility = Visibility.Collapsed;
    }
}
