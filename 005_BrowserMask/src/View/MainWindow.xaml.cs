/*
 * Code-behind of the main window. It hides the window instead of closing it, switches tabs by
 * index, lets the window be dragged by its header and binds it to the BrowserMaskViewModel
 * singleton. The last constructed window is kept in Instance.
 */
using BrowserMask.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace BrowserMask.View
{
    public partial class MainWindow
    {
        public static MainWindow Instance;

        public MainWindow()
        {
            InitializeComponent();
            // In the designer the constructor stops here, so Instance, the tray icon and the
            // DataContext stay unset.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            Instance = this;
            // The tray icon of a window that is not shown is only created when asked to.
            TaskbarIcon.ForceCreate(false);
            DataContext = BrowserMaskViewModel.Instance;
            InitMoveWindow();
        }

        private void InitMoveWindow()
        {
            Header.MouseLeftButtonDown += (d, e) => DragMove();
        }

        /// <summary>
        /// The argument is a tab index of MainTabControl; for example, 0 selects the first tab
        /// before the window becomes visible.
        /// </summary>
        public void ShowWindow(int window)
        {
            MainTabControl.SelectedIndex = window;
            Visibility = Visibility.Visible;
            ShowInTaskbar = true;
        }

        public int GetSelectedWindows()
        {
            return MainTabControl.SelectedIndex;
        }

        public void CloseWindow()
        {
            Visibility = Visibility.Hidden;
            ShowInTaskbar = false;
        }
    }
}
