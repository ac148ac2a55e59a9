/*
 * Pop-up window that announces changed settings. It places itself at the lower-right corner of the
 * primary screen's working area, starts its fade animation once loaded, and closes when its view
 * model raises ClosingRequest. Hovering over it cancels both the manager's hide timer and the
 * fade, so it stays fully visible until it is closed another way.
 */
using AbSettings;
using BrowserMask.Helper;
using BrowserMask.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using System.Windows.Media;

namespace BrowserMask.Controls.Notifications
{
    public partial class SettingsChangedNotification
    {
        private readonly int _duration;
        private readonly NotificationManager _notificationManager;

        public SettingsChangedNotification(NotificationManager notificationManager, int duration)
        {
            _duration = duration;
            _notificationManager = notificationManager;
            InitializeComponent();

            Loaded += OnLoaded;

            try
            {
                // Positioning waits for ApplicationIdle so that layout has run and ActualWidth and
                // ActualHeight hold the rendered size.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var workingArea = Forms.Screen.PrimaryScreen.WorkingArea;
                    var source = PresentationSource.FromVisual(this);
                    if (source == null)
                    {
                        return;
                    }

                    // Working-area coordinates are in device pixels; TransformFromDevice turns
                    // them into WPF units. For example, at 150% scaling a corner at (1920,1040)
                    // becomes (1280,693.3).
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

            viewModel.ClosingRequest += (o, args) => { Close(); };
        }

        private void DefaultNotification_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Stopping the show timer keeps the manager from closing the pop-up. Clearing the
            // animation with null lets the local Opacity of 1 take effect.
            _notificationManager.StopShowTimer();
            MainGrid.BeginAnimation(OpacityProperty, null);
            MainGrid.Opacity = 1;
        }
    }
}
