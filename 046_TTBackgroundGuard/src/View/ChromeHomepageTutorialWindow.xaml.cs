using System.Windows;

namespace TTBackgroundGuard.View
{
    /// <summary>
    /// Tells how to set Chrome's homepage back in Chrome's own settings, since the guard can't write it.
    /// </summary>
    public partial class ChromeHomepageTutorialWindow : Window
    {
        public ChromeHomepageTutorialWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
