/*
 * Queues notification view models and shows them one at a time as pop-up windows. AddNotification
 * enqueues and starts a one-second polling timer when notifications are enabled. On each tick,
 * which runs on a thread-pool thread, one item is dequeued if nothing is showing and notifications
 * are not paused; the window is then created on the UI dispatcher. A second timer closes the
 * window after its duration plus HideDuration seconds. EnableNotifications must be called with
 * true before anything is shown, and it also empties the queue.
 */
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Setting;
using BrowserMask.Controls.Notifications;
using BrowserMask.ViewModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using ThreadStart = System.Threading.ThreadStart;

namespace BrowserMask.Helper
{
	public class NotificationManager
	{
		/// <summary>
		/// Polls the queue once per second while enabled, and is stopped when the queue drains.
		/// </summary>
		private readonly Timer _timer = new Timer ();
		/// <summary>
		/// Its Elapsed handler closes the current window, and closing stops this timer again.
		/// </summary>
		private readonly Timer _showTimer = new Timer ();
		public const int HideDuration = 2;
		public const int DefaultDuration = 5;
		private Window _currentNotification;
		private bool _notificationsPaused;
		private readonly object _notificationLock = new object ();
		private readonly ConcurrentQueue<NotificationViewModel> _queue = new ConcurrentQueue<NotificationViewModel> ();

		private bool _notificationsEnabled;

		public NotificationManager ()
		{
			_timer.Interval = 1000.0;
			_timer.Elapsed += ShowNotification;

			_showTimer.Elapsed += (o, e) => { HideCurrentNotification (); };
		}

		public void HideCurrentNotification ()
		{
			lock (_notificationLock) {
				// Window access must happen on the UI thread, since this may be called from the
				// show timer's thread-pool callback.
				Application.Current.Dispatcher.BeginInvoke (new ThreadStart (() => {
					if (_currentNotification != null) {
						_currentNotification.Close ();
						_currentNotification = null;
					}

					StopShowTimer ();
				}));
			}
		}

		public void EnableNotifications (bool enable = true)
		{
			_notificationsEnabled = enable;
			_timer.Enabled = false;

			NotificationViewModel removeResult;
			while (_queue.TryDequeue (out removeResult)) {
			}
		}

		public void StopShowTimer ()
		{
			_showTimer.Stop ();
		}

		public void PauseNotifications ()
		{
			_notificationsPaused = true;
		}

		private void ShowNotification (object sender, ElapsedEventArgs elapsedEventArgs)
		{
			lock (_notificationLock) {
				if (_currentNotification != null || _notificationsPaused) {
					return;
				}

				NotificationViewModel viewModel;
				if (!_queue.TryDequeue (out viewModel)) {
					G.log ("Error while getting notification");
				}

				// Polling stops once the queue is empty, so a later AddNotification restarts it.
				if (_queue.IsEmpty) {
					_timer.Enabled = false;
				}

				if (viewModel == null) {
					return;
				}

				// For example, a Duration of 5 gives (5 + 2) * 1000 = 7000 ms, leaving two seconds
				// beyond the display time.
				_showTimer.Interval = (viewModel.Duration + HideDuration) * 1000;

				Application.Current.Dispatcher.BeginInvoke (new ThreadStart (() => {
					// This is an exact type comparison, so subclasses of these view models are not
					// shown.
					if (typeof (SettingsChangedNotificationViewModel) == viewModel.GetType ()) {
						_currentNotification = new SettingsChangedNotification (this, viewModel.Duration) {
							DataContext = viewModel
						};
					} else if (typeof (SettingsOptimizedNotificationViewModel) == viewModel.GetType ()) {
						_currentNotification = new SettingsOptimizedNotification (this, viewModel.Duration) {
							DataContext = viewModel
						};
					} else {
						return;
					}

					_currentNotification.Show ();
					_currentNotification.Closed += (d, e) => {
						_currentNotification = null;
						StopShowTimer ();
					};

					_showTimer.Start ();
				}));
			}
		}

		public void AddNotification (NotificationViewModel viewModel)
		{
			_queue.Enqueue (viewModel);
			if (!_timer.Enabled && _notificationsEnabled) {
				_timer.Enabled = true;
			}
		}

		public void ShowNotification (List<BrowserEntity> browserEntities)
		{
			AddNotification (new SettingsChangedNotificationViewModel (browserEntities));
		}

		public void ShowNotification (List<BrowserSetting> browserSettings)
		{
			AddNotification (new SettingsOptimizedNotificationViewModel (browserSettings));
		}
	}
}
