/*
 * Application host for a tray-resident agent. On install it replaces a scheduled task that runs
 * the launcher at log-on, and on uninstall it deletes that task. On a normal start it loads JSON
 * settings, builds the shared managers and puts an icon with Open and Close items in the
 * notification area. DataHubManager is created first because the other managers take it, and
 * BaseItemManager also needs the account and install managers. The main window is a lazily created
 * singleton that the tray icon and the deactivation handler show or hide. A timestamp taken on
 * deactivation stops a tray click from reopening the window that the same click just hid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Model;
using AbCommons.Factories;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Model;
using VelroRix.Model;
using VelroRix.ViewModel.ViewModels;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace VelroRix
{
	public partial class App : AbstractApplication
	{
		/// <summary>
		/// Base task name; OnUninstallMode deletes the task under this name plus "_" plus the app
		/// id, in the company's folder.
		/// </summary>
		public static readonly string TaskName = "Obrotia Update Agent";

		public static readonly string ExecutableName = "VelroRix";

		private NotifyIcon _notifyIcon;

		private Dictionary<string, Icon> _iconHandles;

		/// <summary>
		/// Environment.TickCount at the last deactivation. ToggleWindow reads it only while
		/// _lastDeactivatedValid is set, because any tick value could be a real time and none can
		/// mean "unset".
		/// </summary>
		private int _lastDeactivatedTick;
		private bool _lastDeactivatedValid;

		private MenuItem _showMenuItem;

		private MenuItem _exitMenuItem;

		/// <summary>
		/// Typed view of the base settings; the "as" cast yields null if the base object is not an
		/// AppSettings.
		/// </summary>
		public new static AppSettings Settings => AbstractApplication.Settings as AppSettings;

		public static AccountManager AccountManager { get; private set; }

		public static BaseItemManager BaseItemManager { get; private set; }

		public static DataHubManager DataHubManager { get; private set; }

		public static InstallManager InstallManager { get; private set; }

		public static NotificationManager NotificationManager { get; private set; }

		protected override bool IsSplashScreenEnabled => false;

		protected override void OnInstallMode()
		{
			try
			{
				string abLauncherPath = ApplicationPathHelper.GetAbLauncherPath(AppInformation);
				// Without a launcher path the task would have nothing to run, so the error is
				// logged and no entry is touched.
				if (abLauncherPath == null)
				{
					Log.Error("Task #1");
				}
				else
				{
					AutostartTaskSchedulerEntry autostartTaskSchedulerEntry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(AppInformation, TaskName, abLauncherPath, null, null, "Starts the Obrotia Update Agent", StartTrigger.OnLogin, false, false, null, null);
					// The existing entry is removed first so the one created next carries the
					// current launcher path and settings.
					autostartTaskSchedulerEntry.DeleteEntry();
					autostartTaskSchedulerEntry.CreateEntry();
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed, so install mode carries on without the
				// autostart task.
				Log.Error("Task #2", ex);
			}
		}

		protected override void OnUninstallMode()
		{
			try
			{
				AbAutostartManager.Model.TaskScheduler.DeleteTask(TaskName + "_" + AppInformation.AppId, AppInformation.CompanyName);
			}
			catch (Exception ex)
			{
				Log.Error("Task #3", ex);
			}
		}

		protected override void PerformApiCall(bool isAutomaticUpdateEnabled)
		{
			// The flag is ignored; the agent's own update check runs either way.
			AgentBaseViewModel.AgentUpdateCheck();
		}

		protected override AppInformation CreateAppInformation()
		{
			// Values read from the settings properties are then overwritten by the fixed flags in
			// EvaluateCompilerFeatureFlags.
			return EvaluateCompilerFeatureFlags(AppInformationFactory.Create(VelroRix.Properties.Settings.Default.Properties));
		}

		protected override Window CreateMainWindow()
		{
			return View.Windows.MainWindow.Instance;
		}

		protected override ISettings InitializeSettings(AppInformation appInformation)
		{
			string applicationJsonSettingsPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
			AppSettings appSettings = new AppSettings();
			// A missing file, a Load that returns null, or a thrown exception all fall back to a
			// default AppSettings, so this never returns null.
			try
			{
				if (File.Exists(applicationJsonSettingsPath))
				{
					appSettings = AppSettings.Load(applicationJsonSettingsPath) ?? appSettings;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return appSettings;
		}

		protected override void AppInitialization()
		{
			// The tray icon must be built before subscribing to LanguageChanged, because
			// OnLanguageChanged writes to the menu items InitNotifyIcon creates.
			InitNotifyIcon();
			Language.LanguageChanged += OnLanguageChanged;
			DataHubManager = new DataHubManager(Log);
			InstallManager = new InstallManager(DataHubManager, Log);
			AccountManager = new AccountManager(AppInformation, DataHubManager, Log);
			BaseItemManager = new BaseItemManager(AccountManager, DataHubManager, InstallManager, Log);
			NotificationManager = new NotificationManager(Log);

			// The value is unused; reading Instance only forces the view model singleton to be
			// created here, after the managers above are set.
			var abVm = AgentBaseViewModel.Instance;
		}

		protected override void ShowMainWindow()
		{
			// CreateMainWindow returns the singleton, so these handlers attach to the one window
			// whose close ends the application.
			Window window = CreateMainWindow();
			System.Windows.Application.Current.MainWindow = window;
			window.Closing += MainWindow_Closing;
			window.Loaded += MainWindow_Loaded;
			window.ContentRendered += MainWindow_Rendered;
			System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
		}

		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The window's constructor attached its own Closing handler before this one, so
			// e.Cancel here shows whether that handler turned the close into a minimize.
			Log.Info("MainWindow closing" + (e.Cancel ? " cancelled" : ""));
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Log.Info("MainWindow loaded");
		}

		private void MainWindow_Rendered(object sender, EventArgs e)
		{
			Log.Info("MainWindow rendered");
		}

		private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
		{
			// These fixed values win over anything the settings properties supplied.
			appInformation.Purpose = AbCommons.Models.Purpose.default_;
			appInformation.Features.LiteRegistration = false;
			appInformation.Features.Advertisements = false;
			appInformation.Features.TipScreen = false;
			appInformation.Features.Expires = false;
			return appInformation;
		}

		private void InitNotifyIcon()
		{
			_iconHandles = new Dictionary<string, Icon>();
			var streamResourceInfo = System.Windows.Application.GetResourceStream( new Uri("pack://application:,,,/VelroRix;component/Resources/Images/tray.ico", UriKind.Absolute));
			if(streamResourceInfo != null)
			{
				// The icon is loaded at the system small-icon size, which is the size the
				// notification area uses.
				_iconHandles.Add("QuickLaunch", new Icon(streamResourceInfo.Stream, SystemInformation.SmallIconSize));
			}
			_notifyIcon = new NotifyIcon
			{
				Text = VelroRix.Properties.Settings.Default.AppName
			};
			_notifyIcon.Click += notifyIcon_Click;
			_notifyIcon.DoubleClick += notifyIcon_DoubleClick;
			_notifyIcon.Icon = _iconHandles["QuickLaunch"];

			var contextMenu = new ContextMenu();
			_showMenuItem = new MenuItem
			{
				Index = 0,
				Text = System.Windows.Application.Current.TryFindResource("Agent.Button.Open") as string
			};
			// The window is touched through the WPF dispatcher rather than directly inside the
			// menu's click handler.
			_showMenuItem.Click += (sender, args) =>
			{
				System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart) (() =>
				{
					View.Windows.MainWindow.Instance.ShowWindow();
				}));
			};
			_exitMenuItem = new MenuItem
			{
				Index = 1,
				Text = System.Windows.Application.Current.TryFindResource("Agent.Button.Close") as string
			};
			_exitMenuItem.Click += (sender, args) =>
			{
				System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart) (() =>
				{
					// Minimizing first matters: MainWindow.OnClosing cancels a close of any
					// non-minimized window, so without this Close would only minimize it.
					View.Windows.MainWindow.Instance.WindowState = WindowState.Minimized;
					View.Windows.MainWindow.Instance.Close();
					// Closing the window fires its Closed handler, which disposes this tray icon
					// before the application shuts down.
					this.Shutdown();
				}));
			};
			contextMenu.MenuItems.Add(_showMenuItem);
			contextMenu.MenuItems.Add(_exitMenuItem);
			_notifyIcon.ContextMenu = contextMenu;
			_notifyIcon.Visible = true;
		}

		private void OnLanguageChanged(LanguageMeta newLanguage)
		{
			// Menu texts are re-read from the current resources; a missing key leaves the text
			// null.
			_showMenuItem.Text = System.Windows.Application.Current.TryFindResource("Agent.Button.Open") as string;
			_exitMenuItem.Text = System.Windows.Application.Current.TryFindResource("Agent.Button.Close") as string;
		}

		protected override void OnDeactivated(EventArgs e)
		{
			Log.Info("OnDeactivated #1");

			// Recorded before any hiding so ToggleWindow can ignore the tray click that caused
			// this deactivation.
			_lastDeactivatedTick = Environment.TickCount;
			_lastDeactivatedValid = true;

			if (View.Windows.MainWindow.MainWindowInitialized && View.Windows.MainWindow.Instance.WindowState != WindowState.Minimized)
			{
				var vm = AgentBaseViewModel.Instance;
				// The window hides unless the login view is showing and the user is not yet logged
				// in; in that case it stays visible.
				if (vm.MainWindowViewModel.SelectedMainView != "LoginView" || vm.LoginViewModel.LoggedIn)
				{
					View.Windows.MainWindow.Instance.HideWindow();
				}
			}

			base.OnDeactivated(e);
		}

		public void CloseNotifyIcon()
		{
			try
			{
				// Setting Visible to false before Dispose takes the icon out of the notification
				// area; nulling the field makes a second call do nothing.
				if (_notifyIcon != null)
				{
					_notifyIcon.Visible = false;
					_notifyIcon.Dispose();
					_notifyIcon = null;
				}
			}
			catch (Exception ex)
			{
				Log.Info("Error while disposing icon", ex);
			}
		}

		public void ToggleWindow()
		{
			// prevent click on tray icon issue due to closing the window with mouse click
			if (_lastDeactivatedValid && Environment.TickCount - _lastDeactivatedTick < 500)
			{
				return;
			}

			if (View.Windows.MainWindow.MainWindowInitialized)
			{
				Log.Info("ToggleWindow #1");

				// HideWindow leaves the window minimized, so the next toggle after a hide shows it
				// again.
				System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
				{
					if (View.Windows.MainWindow.Instance.WindowState == WindowState.Minimized)
					{
						View.Windows.MainWindow.Instance.ShowWindow();
					}
					else
					{
						View.Windows.MainWindow.Instance.HideWindow();
					}
				});
			}
			else
			{
				Log.Info("ToggleWindow #2");
			}
		}

		private void notifyIcon_Click(object sender, EventArgs e)
		{
			// Only a left click toggles; a right click opens the ContextMenu assigned in
			// InitNotifyIcon.
			if ((e as MouseEventArgs)?.Button == MouseButtons.Left)
			{
				ToggleWindow();
			}
		}

		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
		}

		public void SetAccountManager(AccountManager accountManager)
		{
			// Only the static property changes; the managers built in AppInitialization were given
			// the earlier instance.
			AccountManager = accountManager;
		}
	}
}
