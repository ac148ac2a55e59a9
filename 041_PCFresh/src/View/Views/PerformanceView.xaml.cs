/*
 * A PageBase page that stops CatergoryList from consuming mouse-wheel input and passes the wheel
 * event to the list's parent, so the enclosing container scrolls instead.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Leistungsansicht
    /// </summary>
    public partial class PerformanceView : PageBase
    {
        public PerformanceView() : base()
        {            
            InitializeComponent();

            CatergoryList.PreviewMouseWheel += (sender, e) => {
                // Events already handled elsewhere are left alone, so the wheel event is not
                // forwarded twice.
                if (e.Handled)
                    return;
                // Marking the preview as handled stops the list from scrolling itself.
                e.Handled = true;
                // The new event copies the device, timestamp and delta, and is raised as a
                // bubbling MouseWheel event on the logical parent.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                if (parent != null)
                    parent.RaiseEvent(eventArg);
            };
        }
    }
}
