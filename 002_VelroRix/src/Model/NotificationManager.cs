/*
 * Queues desktop notifications and shows them one at a time in DefaultNotification windows. A
 * polling timer runs while the queue has items and notifications are enabled; each tick refreshes
 * the pause state and shows the next queued view model only if nothing is on screen. A second
 * timer closes the shown window after its display time plus the fade time. Notifications pause
 * while the main window is visible, and the settings flag or EnableNotifications decides whether
 * adding an item starts the polling timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AbLog.Interfaces;
using VelroRix.View.Notifications;
using VelroRix.ViewModel.ViewModels;
using NotificationViewModel = VelroRix.ViewModel.ViewModels.NotificationViewModel;

namespace VelroRix.Model
{
    public class NotificationManager
    {
        /// <summary>
        /// Seconds the fade-out takes after a notification's display time; it is added to the close
        /// timer and matches the two-second fade in ShowNotificationAnimation.
        /// </summary>
        public const int HideDuration = 2;
        /// <summary>
        /// Display time in seconds for new notifications and, times 1000, the polling interval in
        /// milliseconds.
        /// </summary>
        public const int DefaultDuration = 5;
        private readonly IAbLog _log;
        /// <summary>
        /// Polling timer; each tick calls the private ShowNotification handler on a thread-pool
        /// thread.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Close timer for the notification on screen; its interval is set for each notification
        /// before it starts.
        /// </summary>
        private readonly System.Timers.Timer _showTimer = new System.Timers.Timer();
        /// <summary>
        /// The open notification window; set and cleared on the UI thread and checked under
        /// _notificationLock to allow only one window at a time.
        /// </summary>
        private DefaultNotification _currentNotification;
        private bool _notificationsPaused;
        private bool _notificationsEnabled;
        /// <summary>
        /// Serialises the timer ticks and the hide calls; the window work itself is posted to the
        /// dispatcher and runs later, outside the lock.
        /// </summary>
        private readonly object _notificationLock = new object();
        private readonly ConcurrentQueue<NotificationViewModel> _queue = new ConcurrentQueue<NotificationViewModel>();

        /// <summary>
        /// Each time a main window is initialised, its visibility changes are tied to the pause
        /// state. The enabled flag is read from the settings now and again whenever the settings
        /// view model reports AreNotificationsEnabled.
        /// </summary>
        public NotificationManager(IAbLog log)
        {
            this._log = log;
            this._timer.Interval = DefaultDuration * 1000;
            this._timer.Elapsed += this.ShowNotification;

            this._showTimer.Elapsed += (a, b) =>
            {
                this._log.Info("Showtimer");
                this.HideCurrentNotification();
            };

            View.Windows.MainWindow.MainWindowOnInitialisation += (sender, args) =>
            {
                var window = sender as View.Windows.MainWindow;
                if (window == null)
                {
                    return;
                }

                window.IsVisibleChanged += (a, b) =>
                {
                    this.UpdateNotificationStatus(window);
                };
            };

            AgentBaseViewModel.Instance.SettingsViewModel.PropertyChanged += (sender, args) =>
            {
                if ("AreNotificationsEnabled".Equals(args.PropertyName))
                {
                    this._notificationsEnabled = App.Settings.AreNotificationsEnabled;
                }
            };
            this._notificationsEnabled = App.Settings.AreNotificationsEnabled;
        }

        /// <summary>
        /// Pauses while the window is visible and resumes when it is hidden. Pausing also closes
        /// any notification on screen, but queued items stay queued.
        /// </summary>
        private void UpdateNotificationStatus(UIElement window)
        {
            this._notificationsPaused = window.Visibility == Visibility.Visible;
            this._log.Info("Update Status: " + this._notificationsPaused);
            if (this._notificationsPaused)
            {
                this._log.Info("Notifications paused!");
                this.HideCurrentNotification();
            }
        }
        
        /// <summary>
        /// The close runs asynchronously on the UI thread, so when this returns the window may
        /// still be open.
        /// </summary>
        public void HideCurrentNotification()
        {
            lock (this._notificationLock)
            {
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    if (this._currentNotification != null)
                    {
                        this._currentNotification.Close();
                        this._currentNotification = null;
                    }

                    this.StopShowTimer();
                }));
            }
        }

        /// <summary>
        /// Stops polling and empties the queue whether enabling or disabling. After enabling, the
        /// polling timer only starts again with the next AddNotification.
        /// </summary>
        public void EnableNotifications(bool enable = true)
        {
            this._notificationsEnabled = enable;
            this._timer.Enabled = false;
            while (this._queue.TryDequeue(out _))
            {
            }
        }

        public void StopShowTimer()
        {
            this._showTimer.Stop();
        }

        public void PauseNotifications()
        {
            this._notificationsPaused = true;
        }

        /// <summary>
        /// Pause state is refreshed on the UI thread before the lock is taken, because it depends
        /// on the main window's visibility. While a notification is open or notifications are
        /// paused the tick returns without dequeuing, so items wait for a later tick.
        /// </summary>
        private void ShowNotification(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            if (View.Windows.MainWindow.MainWindowInitialized)
            {
                Application.Current.Dispatcher.Invoke(() =>
                    this.UpdateNotificationStatus(View.Windows.MainWindow.Instance));
            }

            lock (this._notificationLock)
            {
                if (this._currentNotification != null || this._notificationsPaused)
                {
                    return;
                }

                if (!this._queue.TryDequeue(out var viewModel))
                {
                    this._log.Error("Error while getting notification");
                }

                // Polling stops once the queue is empty; AddNotification starts it again.
                if (this._queue.IsEmpty)
                {
                    this._timer.Enabled = false;
                }

                if (viewModel == null)
                {
                    return;
                }

                // Example: with the default 5 seconds the close timer fires after (5 + 2) * 1000 =
                // 7000 ms, when the fade in ShowNotificationAnimation has finished.
                this._showTimer.Interval = (viewModel.Duration + HideDuration) * 1000;
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    this._log.Info($"Show notification ({viewModel.Title})");
                    this._currentNotification = new DefaultNotification(viewModel.Duration)
                        {DataContext = viewModel};
                    this._currentNotification.Show();
                    // Clearing the field and stopping the close timer when the window closes, by
                    // user or timer, lets the next tick show the next item.
                    this._currentNotification.Closed += (a, b) =>
                    {
                        this._currentNotification = null;
                        this.StopShowTimer();
                    };
                    this._showTimer.Start();
                }));
            }
        }

        /// <summary>
        /// Items are always queued, but polling only starts if notifications are enabled; when
        /// disabled they wait until something starts the timer.
        /// </summary>
        private void AddNotification(NotificationViewModel viewModel)
        {
            this._log.Info($"Add new notification ({viewModel.Title})");
            this._queue.Enqueue(viewModel);
            if (this._timer.Enabled == false && this._notificationsEnabled)
            {
                this._timer.Enabled = true;
            }
        }

        public void ShowNotification(string title, string message)
        {
            var viewModel = new NotificationViewModel(DefaultDuration) {Title = title, Message = message};
            this.AddNotification(viewModel);
        }

        /// <summary>
        /// Title and text come from application resources; when a version is given the second text
        /// resource is used as a format string with the version.
        /// </summary>
        public void ShowUpdateAgentNotification(string version = null)
        {
            var viewModel = new NotificationViewModel(DefaultDuration);
            viewModel.Title = (string) Application.Current.TryFindResource("Agent.Notificaton.Title.UpdateAvailable");
            if (version == null)
            {
                viewModel.Message =
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.AgentUpdate");
            }
            else
            {
                viewModel.Message = string.Format(
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.AgentUpdate2"), version);
            }

            this.AddNotification(viewModel);
        }

        /// <summary>
        /// The download text resource is formatted with the name and, in its second form, with the
        /// name and version.
        /// </summary>
        public void ShowDownloadNotification(string name, string version = null)
        {
            var viewModel = new NotificationViewModel(DefaultDuration);

            viewModel.Title =
                (string) Application.Current.TryFindResource("Agent.Notificaton.Title.DownloadStarted");
            if (version == null)
            {
                viewModel.Message = string.Format(
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.DownloadStarted"), name);
            }
            else
            {
                viewModel.Message = string.Format(
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.DownloadStarted2"), name,
                    version);
            }

            this.AddNotification(viewModel);
        }

        public void ShowUpdateNotification(BaseItemViewModel baseItemViewModel)
        {
            this.AddNotification(new NotificationViewModel(baseItemViewModel, DefaultDuration));
        }

        /// <summary>
        /// A list with exactly one item is shown as a single update notification; any other count
        /// builds a group notification.
        /// </summary>
        public void ShowGroupUpdateNotification(List<BaseItemViewModel> updates)
        {
            if (updates.Count == 1)
            {
                this.ShowUpdateNotification(updates.First());
            }
            else
            {
                this.AddNotification(new NotificationViewModel(updates, DefaultDuration));
            }
        }

        /// <summary>
        /// Scales the grid vertically from 0 to full height in 500 ms, keeps full opacity until the
        /// display time, then fades to 0 over the next 2 seconds. Example: duration 5 keeps it
        /// visible until 5 s and transparent at 7 s.
        /// </summary>
        public static void ShowNotificationAnimation(DefaultNotification control, int duration)
        {
            var scaleTraanform = new ScaleTransform();
            control.MainGrid.RenderTransform = scaleTraanform;
            DoubleAnimation scalein =
                new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(500)));
          
            scaleTraanform.BeginAnimation(ScaleTransform.ScaleYProperty, scalein);

            DoubleAnimationUsingKeyFrames hideAnimations = new DoubleAnimationUsingKeyFrames();

            // Frame at duration, value is 1
            SplineDoubleKeyFrame keyFrameVisible =
                new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, duration)));

            // Frame at duration + 2s, value is 0
            SplineDoubleKeyFrame keyFrameHide =
                new SplineDoubleKeyFrame(0, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, duration + 2)));

            hideAnimations.KeyFrames.Add(keyFrameVisible);
            hideAnimations.KeyFrames.Add(keyFrameHide);
            control.MainGrid.BeginAnimation(UIElement.OpacityProperty, hideAnimations);
        }
    }
}
