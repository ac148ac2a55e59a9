using System;
using System.Runtime.InteropServices;
using System.Windows;
using AbCommons.Helper;
using AbDefault;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.ViewModel.ViewModels;

namespace BeatStar.Gui.View.Windows
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="MainWindow"/>.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			// The designer has no real window handle, so skip the native calls and the view model
			// setup.
			if (DebugHelper.IsDesignTime())
				return;

			// set the window class background brush to the system window color
			var windowHwnd = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
			var syscolorWindow = GetSysColorBrush(COLOR_WINDOW);
			// The brush applies to the whole window class, not just this instance.
			SetClassLong(windowHwnd, GCL_HBRBACKGROUND, syscolorWindow);

			DataContext = _mainWindowViewModel;
		}

		#endregion

		#region Private Methods

		private MainWindowViewModel _mainWindowViewModel;

		private void Grid_Loaded(object sender, RoutedEventArgs e)
		{
			if (DebugHelper.IsDesignTime())
				return;

			// Built on Loaded rather than in the constructor, because NotificationStack must
			// already exist.
			_mainWindowViewModel = new MainWindowViewModel(AbstractApplication.AppInformation, NotificationStack,
				Mediator.Instance, AbstractApplication.Log);


			DataContext = _mainWindowViewModel;
		}

		#endregion

		#region P/Invoke

		[DllImport("user32.dll", EntryPoint = "SetClassLong")]
		public static extern uint SetClassLongPtr32(IntPtr hWnd, int nIndex, uint dwNewLong);

		[DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]
		public static extern IntPtr SetClassLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		private const int GCL_HBRBACKGROUND = -10;

		private const int COLOR_WINDOW = 5;

		/// <summary>
		/// Retrieves the sys color brush by index.
		/// </summary>
		/// <param name="nIndex"></param>
		/// <returns></returns>
		[DllImport("user32.dll", EntryPoint = "GetSysColorBrush")]
		private static extern IntPtr GetSysColorBrush(int nIndex);

		/// <summary>
		/// Determines what native method should be ran on the current arch.
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="nIndex"></param>
		/// <param name="dwNewLong"></param>
		/// <returns></returns>
		public static IntPtr SetClassLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			// Design time makes no native call and reports a zero handle.
			if (DebugHelper.IsDesignTime())
				return IntPtr.Zero;

			// Pointers larger than 4 bytes mean a 64-bit process, which needs the pointer-sized
			// SetClassLongPtr export.
			if (IntPtr.Size > 4)
				return SetClassLongPtr64(hWnd, nIndex, dwNewLong);

			// A 32-bit handle fits in 32 bits. The unchecked cast keeps the bits, so -1 becomes
			// 0xFFFFFFFF instead of throwing. The result is widened back to IntPtr.
			return new IntPtr(SetClassLongPtr32(hWnd, nIndex, unchecked((uint) dwNewLong.ToInt32())));
		}

		#endregion
	}
}
