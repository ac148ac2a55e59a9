/*
 * A notification window that moves itself into the bottom-right corner of the primary screen's
 * working area once the dispatcher is idle. On load it starts the show animation, using the
 * duration passed to the constructor. It closes when its NotificationViewModel raises
 * ClosingRequest. Hovering over it stops the shared show timer and holds it fully opaque.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AbDefault;
using VelroRix.Model;
using VelroRix.ViewModel.ViewModels;
using Screen = System.Windows.Forms.Screen;

// ReSharper disable once CheckNamespace

namespace VelroRix.View.Notifications
{
    /// <summary>
    /// Interaction logic for DefaultNotification.xaml
    /// </summary>
    public partial class DefaultNotification
    {
        private readonly int _duration;

        public DefaultNotification(int duration)
        {
            _duration = duration;

            InitializeComponent();

            Loaded += OnLoaded;

            try
            {
                // ApplicationIdle priority defers positioning until layout has run, so ActualWidth
                // and ActualHeight hold real sizes.
                Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    new System.Action(() =>
                    {
                        var desktopWorkingArea = Screen.PrimaryScreen.WorkingArea;
                        var presentationSource = PresentationSource.FromVisual(this);
                        // Positioning is skipped when the window has no presentation source yet.
                        if (presentationSource == null)
                            return;

                        // The working area is in device pixels, and TransformFromDevice converts
                        // it to WPF units, for example 1920 becomes 1280 at 150% scaling.
                        var targetPoints = presentationSource.CompositionTarget.TransformFromDevice.Transform(
                            new Point(desktopWorkingArea.Right, desktopWorkingArea.Bottom));

                        // Subtracting the actual size puts the window's bottom-right corner on the
                        // working area's corner.
                        Left = targetPoints.X - ActualWidth;
                        Top = targetPoints.Y - ActualHeight;
                    }));
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown, so construction still completes.
                AbstractApplication.Log.Error("Error while showing notification", ex);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender is DefaultNotification win)
            {
                NotificationManager.ShowNotificationAnimation(win, _duration);

                if (win.DataContext is NotificationViewModel viewModel)
                {
                    viewModel.ClosingRequest += (o, args) => Close();
                }
            }
        }

        private void DefaultNotification_OnMouseEnter(object sender, MouseEventArgs e)
        {
            App.NotificationManager.StopShowTimer();

            if (sender is DefaultNotification win)
            {
                // Clearing the animation is needed, because an active animation would override the
                // local Opacity value set next.
                win.MainGrid.BeginAnimation(OpacityProperty, null);
                win.MainGrid.Opacity = 1;
            }
        }
    }
}
