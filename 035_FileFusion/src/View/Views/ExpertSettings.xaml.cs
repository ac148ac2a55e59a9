/*
 * Code-behind that only loads the expert settings XAML layout.
 */
using System.Windows.Controls;

namespace FileFusion.View.Views {
  public partial class ExpertSettings : UserControl {
    public ExpertSettings() {
      InitializeComponent();
    }
  }
}
