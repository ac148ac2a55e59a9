/*
 * Hosts one message box in its own window. It records the pressed button as Result and maps it to
 * a DialogResult, then sizes itself to its content once the inner control has loaded, centered on
 * the application's main window when there is one.
 */
using System.Windows;
using System.Windows.Shell;
using AbGui.Controls.Dialogs.AbMessageBox.Commands;
using AbGui.Controls.Dialogs.AbMessageBox.ViewModel;

namespace AbGui.Controls.Dialogs.AbMessageBox.View
{
    /// <summary>
    /// Interaction logic for AbMessageBoxWindow.xaml
    /// </summary>
    public partial class AbMessageBoxWindow : Window
    {
        public MessageBoxResult Result { get; private set; }

        public AbMessageBoxWindow()
        {
            // Placeholder size until Resize sets both values from the content's measured size.
            Width = int.MaxValue;
            Height = int.MaxValue;

            InitializeComponent();
        }

        /// <summary>
        /// Installs the command that records Result. OK and Yes set DialogResult true and Cancel
        /// and No set it false, which closes a modal window. Any other value, such as None, clears
        /// DialogResult and closes the window explicitly.
        /// </summary>
        private void AbMessageBoxWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is AbMessageBoxViewModel)
            {
                ((AbMessageBoxViewModel)DataContext).ButtonClickedCommand = new AbMessageBoxResultCommand(result =>
                {
                    Result = result;
                    if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                    {
                        DialogResult = true;
                    }
                    else if (result == MessageBoxResult.Cancel || result == MessageBoxResult.No)
                    {
                        DialogResult = false;
                    }
                    else
                    {
                        DialogResult = null;
                        Close();
                    }
                });
            }
        }

        private void AbMessageBoxControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            Resize();
        }

        /// <summary>
        /// Centers on the main window when there is one, else on the window's own current center.
        /// Width comes from an unconstrained measure plus 10, and height from a second measure
        /// bounded by the control's ActualWidth plus the window chrome's caption height. Example: a
        /// main window at Left 100 with Width 800 gives centerX 500; a desired width of 290 makes
        /// Width 300 and Left 350. Negative positions are clamped to 0.
        /// </summary>
        private void Resize()
        {
            var centerX = Left + Width / 2;
            var centerY = Top + Height / 2;

            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                var mainWindow = Application.Current.MainWindow;
                centerX = mainWindow.Left + mainWindow.Width / 2;
                centerY = mainWindow.Top + mainWindow.Height / 2;
            }

            AbMessageBoxControl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Width = AbMessageBoxControl.DesiredSize.Width + 10;

            AbMessageBoxControl.Measure(new Size(AbMessageBoxControl.ActualWidth, double.PositiveInfinity));
            Height = AbMessageBoxControl.DesiredSize.Height + WindowChrome.GetWindowChrome(this).CaptionHeight;

            var newLeft = centerX - Width / 2;
            var newTop = centerY - Height / 2;
            Left = newLeft > 0 ? newLeft : 0;
            Top = newTop > 0 ? newTop : 0;
        }
    }
}
