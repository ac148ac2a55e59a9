/*
 * Code-behind for the startup entry settings control; it only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für StartupEntrySettingsControl.xaml
    /// </summary>
    public partial class StartupEntrySettingsControl : UserControl
    {
        public StartupEntrySettingsControl()
        {
            InitializeComponent();
        }
    }
}
