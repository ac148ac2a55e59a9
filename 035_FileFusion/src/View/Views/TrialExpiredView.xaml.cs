/*
 * Keeps the polygon marker lined up with a quarter of the progress bar's width, recalculating on
 * load and whenever the bar resizes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FileFusion.View.Views {
  public partial class TrialExpiredView : UserControl {
    public TrialExpiredView() {
      InitializeComponent();

      Loaded += loaded;
      pbar.SizeChanged += pbarSizeChanged;
    }

    private void pbarSizeChanged(object sender, SizeChangedEventArgs e) {
      updatePolygon();
    }

    private void loaded(object sender, RoutedEventArgs e) {
      updatePolygon();
    }

    private void updatePolygon() {
      // For example, a bar 200 wide gives 50, so the polygon's left margin becomes 28.
      float progress = (float)pbar.ActualWidth * 0.25f;
      polygon.Margin = new Thickness(progress - 22, 0, 0, 0);
    }
  }
}
