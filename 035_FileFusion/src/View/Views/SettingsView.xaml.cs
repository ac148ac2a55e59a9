/*
 * Code-behind that loads the settings layout; its Loaded handler for the support settings control
 * does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using FileFusion.ViewModel.ViewModels;

namespace FileFusion.View.Views {
  public partial class SettingsView : UserControl {
    public SettingsView() {
      InitializeComponent();
    }

    private void SupportSettingsControl_Loaded(object sender, RoutedEventArgs e) {
    }
  }
}
