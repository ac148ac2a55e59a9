using System.Windows.Controls;

namespace FileFusion.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ReminderSettings.xaml
    /// </summary>
    public partial class ReminderSettings : UserControl
    {
        /// <summary>
        /// This only loads the XAML and holds no logic of its own.
        /// </summary>
        public ReminderSettings()
        {
            InitializeComponent();
        }
    }
}
