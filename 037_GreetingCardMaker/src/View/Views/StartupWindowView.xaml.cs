/*
 * Start screen view whose buttons open the card editor, either empty in one of three modes or
 * loaded from a saved project file. Each path sets the wait cursor and shows the loader overlay.
 * It then queues creation of an EditorWindow on the UI thread's synchronization context, so the
 * click handler returns first. ShowSettings keeps a single settings window by reading the static
 * flag and handle that SettingsWindow maintains. MainWindow's commands call both public methods
 * through its own instance of this view.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GreetingCardMaker.View.Windows;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace GreetingCardMaker.View.Views
{
    /// <summary>
    /// Interaction logic for StartupWindowView.xaml
    /// </summary>
    public partial class StartupWindowView
    {
        /// <summary>
        /// Points to the most recently constructed view; it is assigned in the constructor and
        /// never cleared.
        /// </summary>
        public static StartupWindowView handle { get; set; }

        public StartupWindowView()
        {
            InitializeComponent();
            handle = this;
        }

        public void ShowSettings()
        {
            // SettingsWindow.isopen is set in that window's constructor and cleared in its Closed
            // handler, so a second request restores and focuses the existing window instead of
            // opening another.
            if (SettingsWindow.isopen)
            {
                if (SettingsWindow.Handle.WindowState == WindowState.Minimized) SettingsWindow.Handle.WindowState = WindowState.Normal;
                SettingsWindow.Handle.Activate();
                return;
            }
            var settings = new SettingsWindow { Owner = MainWindow.handle, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // Modal: this call blocks until the settings window is closed.
            settings.ShowDialog();
        }

        private void GiftCardButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            LoaderOverlayGrid.Visibility = Visibility.Visible;
            // The scheduler taken from the current synchronization context runs the lambda on the
            // UI thread, which a WPF window needs, but only after this handler has returned.
            Task.Factory.StartNew(
                () =>
                {
                    // Gift card passes 0 to the EditorWindow constructor; greeting card passes 1
                    // and invitation 2.
                    var w = new EditorWindow(0);
                    w.Show();
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void InvitationButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            LoaderOverlayGrid.Visibility = Visibility.Visible;
            Task.Factory.StartNew(
                () =>
                {
                    var w = new EditorWindow(2);
                    w.Show();
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void GreetingCardButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.SetCursor(Cursors.Wait);
            LoaderOverlayGrid.Visibility = Visibility.Visible;
            Task.Factory.StartNew(
                () =>
                {
                    var w = new EditorWindow(1);
                    w.Show();
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void OpenProject()
        {
            // Filter limits the list to .hcard files, CheckFileExists rejects typed names that
            // don't exist, and only a single file can be chosen.
            var _saveFileDialog = new System.Windows.Forms.OpenFileDialog();
            _saveFileDialog.DefaultExt = ".hcard";
            _saveFileDialog.Multiselect = false;
            _saveFileDialog.Filter = "HappyCardProject (*.HCard)|*.hcard";
            _saveFileDialog.CheckFileExists = true;
            System.Windows.Forms.DialogResult dialogResult = _saveFileDialog.ShowDialog();
            try
            {
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    Mouse.SetCursor(Cursors.Wait);
                    LoaderOverlayGrid.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(
                                () =>
                                {
                                    var w = new EditorWindow(0);
                                    w.Show();
                                    // Open is called on the static EditorWindow.Handle, not on w,
                                    // after the new window has been shown.
                                    EditorWindow.Handle.Open(_saveFileDialog.FileName);

                                },
                                CancellationToken.None,
                                TaskCreationOptions.None,
                                TaskScheduler.FromCurrentSynchronizationContext());

                }
            }
            catch (Exception es)
            {
            }

        }
    }
}
