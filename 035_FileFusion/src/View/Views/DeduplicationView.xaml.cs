/*
 * Starts the duplicate scan once this view is both loaded and bound to its view model, and plays a
 * completion storyboard when the mediator signals it. A thread-pool task starts the pulse
 * animation, waits a second, hands the animation to the view model and then runs the scan command,
 * with each UI step sent through the dispatcher.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FileFusion.Model.Mediator;
using FileFusion.View.Controls;
using FileFusion.ViewModel.ViewModels;

namespace FileFusion.View.Views {
  public partial class DeduplicationView : UserControl {
    private IMediator mediator;

    /// <summary>
    /// The scan starts only once both loaded and contextChanged are true, and completed stops it
    /// from starting a second time.
    /// </summary>
    private bool loaded;
    private bool contextChanged;
    private bool completed;

    public DeduplicationView() {
      InitializeComponent();

      mediator = Model.Mediator.Mediator.Instance;
      // can do finish animation on main thread thanks to this bubble/message capture system. Easy enough to use, too.
      mediator.Register(MediatorToken.TriggerScanCompleteAnimation, TriggerScanFinishedAnimation);
      // by default the scan process starts when the loaded event is finished
      Loaded += ViewLoaded;
      DataContextChanged += StartScanning;
    }

    private void ViewLoaded(object sender, RoutedEventArgs e) {
      loaded = true;
      // Whichever of Loaded and DataContextChanged fires second starts the scan; both handlers run
      // on the UI thread.
      if (loaded && contextChanged && !completed) {
        Task.Run(() => {
          StartDelayedOperation();
        });
        completed = true;
      }
    }

    // Hopefully this does not cause any unforeseen threading issues
    private void StartScanning(object sender, DependencyPropertyChangedEventArgs e) {
      contextChanged = true;
      if (loaded && contextChanged && !completed) {
        Task.Run(() => {
          StartDelayedOperation();
        });
        completed = true;
      }
    }

    private void StartDelayedOperation() {
      Dispatcher.Invoke(() => {
        animation.StartPulsating();
      });

      // Only the pool thread sleeps, so the pulse animation keeps playing for a second before the
      // scan begins.
      Thread.Sleep(1000);

      Dispatcher.Invoke(() => {
        // DataContext must be a DeduplicationViewModel here, or the cast throws.
        PulsateCircleAnimation obj = ((DeduplicationViewModel)DataContext).PulsateAnimation = animation;
        return obj;
      });

      Dispatcher.Invoke(() => {
        ((DeduplicationViewModel)DataContext).ExecuteScanProcessCommand.Execute(null);
      });
    }

    /// <summary>
    /// This is the mediator callback, and it ignores its parameter.
    /// </summary>
    public void TriggerScanFinishedAnimation(object param) {
      Storyboard sb = (Storyboard)control.Resources["ScanCompleteStoryboard"];
      sb.Begin();
    }
  }
}
