/*
 * Code-behind for the settings view that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using WashAndGo.Forms.Cleaner;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// Interaktionslogik für SettingsView.xaml
    /// </summary>
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }
  }
}
