/*
 * Pop-up window for optimized-settings notices, with the same lifecycle as the settings-changed
 * pop-up. Once the dispatcher is idle it moves to the bottom-right of the primary screen's working
 * area. It starts its fade on load and closes on the view model's ClosingRequest.
 */
using System;
using System.Windows;
using AbSettings;
using BrowserMask.Helper;
using BrowserMask.ViewModel;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace BrowserMask.Controls.Notifications
{
    public partial class SettingsOptimizedNotification
    {
        private readonly int _duration;
        private readonly NotificationManager _notificationManager;

        public SettingsOptimizedNotification(NotificationManager notificationManager, int duration)
        {
            _duration = duration;
            _notificationManager = notificationManager;
            InitializeComponent();

            Loaded += OnLoaded;

            try
            {
                // Deferred to idle priority because the window's actual size is only known after
                // layout, and it is needed to align the right and bottom edges.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var workingArea = Forms.Screen.PrimaryScreen.WorkingArea;
                    var source = PresentationSource.FromVisual(this);
                    if (source == null)
                    {
                        return;
                    }

                    // Converts the pixel corner into device-independent units before the window's
                    // own size is subtracted.
                    var matrix = source.CompositionTarget.TransformFromDevice;
                    var corner = matrix.Transform(new Point(workingArea.Right, workingArea.Bottom));

                    Left = corner.X - ActualWidth;
                    Top = corner.Y - ActualHeight;
                }));
            }
            catch (Exception exc)
            {
                G.log(exc);
            }
        }
        
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            NotificationViewModel.ShowNotificationAnimation(MainGrid, _duration);

            var viewModel = DataContext as NotificationViewModel;
            if (viewModel == null) return;

            // Without a NotificationViewModel as DataContext no close handler is attached, so the
            // pop-up then closes only through the manager.
            viewModel.ClosingRequest += (o, args) => { Close(); };
        }

        private void DefaultNotification_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse entry freezes the pop-up: the automatic hide timer stops and the opacity is
            // pinned at 1.
            _notificationManager.StopShowTimer();
            MainGrid.BeginAnimation(OpacityProperty, null);
            MainGrid.Opacity = 1;
        }
    }
}
