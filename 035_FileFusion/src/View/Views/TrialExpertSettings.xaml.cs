using System.Windows.Controls;

namespace FileFusion.View.Views {
  /// <summary>
  /// Interaction logic for TrialExpertSettings.xaml
  /// </summary>
  public partial class TrialExpertSettings : UserControl {
    /// <summary>
    /// The constructor only loads the XAML, so layout and bindings are set up in the markup and the
    /// data context.
    /// </summary>
    public TrialExpertSettings() {
      InitializeComponent();
    }
  }
}
