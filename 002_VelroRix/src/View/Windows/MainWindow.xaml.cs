/*
 * Single lazily created main window that sits in the bottom-right corner of the work area and is
 * shown and hidden rather than closed. Its constructor binds it to the agent view model, moves it
 * when display settings change, and plays a loading animation while the login view model asks for
 * a progress bar. A close request on a non-minimized window becomes a minimize, and a completed
 * close disposes the tray icon.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using AbDefault;
using VelroRix.ViewModel.ViewModels;
using Microsoft.Win32;

namespace VelroRix.View.Windows
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		private static readonly Lazy<MainWindow> _instance = new Lazy<MainWindow>(() => { return new MainWindow(); });

		/// <summary>
		/// Set at the end of the constructor; App checks it before touching Instance so that it
		/// never forces the window into existence.
		/// </summary>
		public static bool MainWindowInitialized;

		private bool _animationInitialized;

		public static event EventHandler MainWindowOnInitialisation;

		private MainWindow()
		{
			DataContext = AgentBaseViewModel.Instance;
			InitializeComponent();

			SetWindowPosition();

			SystemEvents.DisplaySettingsChanged += (sender, args) =>
			{
				AbDefault.AbstractApplication.Log.Info("DisplaySettingsChanged");
				SetWindowPosition();

			};
			AgentBaseViewModel.Instance.LoginViewModel.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName.Equals(nameof(AgentBaseViewModel.Instance.LoginViewModel.ShowProgressBar)))
				{
					if (AgentBaseViewModel.Instance.LoginViewModel.ShowProgressBar)
					{
						if (!_animationInitialized)
						{
							// The animation file is located next to the executing assembly, whose
							// CodeBase URI is unescaped into a file path; this runs only once.
							string codeBase = Assembly.GetExecutingAssembly().CodeBase;
							var uri = new UriBuilder(codeBase);
							string path = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)),
								"Assets\\Animations\\material_loader.json");

							LottieAnimationView.FileName = path;
							_animationInitialized = true;
						}

						LottieAnimationView.PlayAnimation();
					}
					else
					{
						LottieAnimationView.CancelAnimation();
					}
				}
			};

			Closing += OnClosing;
			Closed += OnClosed;

			System.Windows.Application.Current.MainWindow = this;
			// The flag and the event are raised only after every handler above is attached.
			MainWindowInitialized = true;
			MainWindowOnInitialisation?.Invoke(this, null);
		}

		public static MainWindow Instance => _instance.Value;

		private void SetWindowPosition()
		{

			var rect = SystemParameters.WorkArea;

			// Example: a work area with Right 1920 and a window 400 wide gives Left = 1520, so the
			// right edge touches the work area.
			Left = rect.Right - Width;
			Top = rect.Bottom - Height;

			AbDefault.AbstractApplication.Log.Info($"Updating pos: {rect.Right} {Width} {rect.Bottom} {Height}");
		}

		private static void OnClosing(object sender, CancelEventArgs e)
		{
			MainWindow mainWindow = sender as MainWindow;
			if (mainWindow != null && mainWindow.WindowState != WindowState.Minimized)
			{
				// App's exit menu minimizes before calling Close, so that path is not cancelled
				// here.
				e.Cancel = true;
				mainWindow.WindowState = WindowState.Minimized;
			}
		}

		private static void OnClosed(object sender, EventArgs e)
		{
			(System.Windows.Application.Current as App)?.CloseNotifyIcon();
		}

		public void HideWindow()
		{
			AbDefault.AbstractApplication.Log.Info("HidewWindow called");
			Topmost = false;
			ShowInTaskbar = false;
			Visibility = Visibility.Hidden;
			((AgentBaseViewModel)DataContext).MainWindowViewModel.SelectedMainView =
				((AgentBaseViewModel) DataContext).MainWindowViewModel.DefaultMainView;
			Hide();
			// Queued at Background priority so the minimize runs after the hide; ToggleWindow and
			// OnDeactivated read this minimized state.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action) (() => { WindowState = WindowState.Minimized; }));
		}

		public void ShowWindow()
		{
			AbDefault.AbstractApplication.Log.Info("ShowWindow called");
			Topmost = true;
			ShowInTaskbar = true;
			Visibility = Visibility.Visible;
			Show();
			Activate();

			// Normal state is set after showing and activating, so ToggleWindow's next call will
			// hide the window.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() => { WindowState = WindowState.Normal; }));
		}
	}
}
