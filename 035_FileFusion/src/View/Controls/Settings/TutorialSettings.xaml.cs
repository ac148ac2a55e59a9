using System.Windows.Controls;

namespace FileFusion.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for TutorialSettings.xaml
    /// </summary>
    public partial class TutorialSettings : UserControl
    {
        /// <summary>
        /// This only loads the XAML and holds no logic of its own.
        /// </summary>
        public TutorialSettings()
        {
            InitializeComponent();
        }
    }
}
