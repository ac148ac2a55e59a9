/*
 * Runs the application as a hidden Windows Forms form whose only visible part is a
 * notification-area icon with a context menu. The constructor reads the state of
 * PowerNowViewModel.Instance and of a new MemoryOptimizerViewModel to pick each toggle item's
 * first label. Each handler runs a view model command, then rereads that state and relabels the
 * clicked item. Opening and exiting act on the WPF application's main window, and disposing the
 * form disposes the tray icon.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using AbCommons.Helper;
using AbDefault;
using PCFresh.ViewModel.ViewModels;

namespace PCFresh.TrayApp
{
    public class TrayApp : Form
    {
        private NotifyIcon trayIcon;
        private ContextMenu trayMenu;
        private PowerNowViewModel pnViewModel;
        private MemoryOptimizerViewModel memoryViewModel;



        /// <summary>
        /// allows for PCFRESH to run in the system tray.
        /// </summary>
        public TrayApp()
        {
            pnViewModel = PowerNowViewModel.Instance;
            memoryViewModel = new MemoryOptimizerViewModel();

            trayMenu = new ContextMenu();
            // The title item opens the main window through the same handler as double-clicking the
            // icon.
            trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.Title"), trayIcon_MouseDoubleClick);
            trayMenu.MenuItems.Add("-");

            // These labels reflect the state at construction; the handlers below refresh them
            // after each click.
            if (pnViewModel.Configuration.IsActive)
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.StopPowerNow"), StartPowerNowModeManually);
            }
            else
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.StartPowerNow"), StartPowerNowModeManually);
            }

            if (pnViewModel.Configuration.IsAuto)
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.DeactivateAutoPowerNow"), ActivatePowerNowModeAutomatically);
            }
            else
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.ActivateAutoPowerNow"), ActivatePowerNowModeAutomatically);
            }

            trayMenu.MenuItems.Add("-");
            trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.OptimizeRAMNow"), RunRAMOptimizer);

            if (memoryViewModel.IsActive)
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.DeactivateRAMOptimizer"), RunPeriodicRAMOptimizer);
            }
            else
            {
                trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.ActivateRAMOptimizer"), RunPeriodicRAMOptimizer);
            }

            trayMenu.MenuItems.Add("-");
            trayMenu.MenuItems.Add((string)App.Current.FindResource("PCFresh.TrayApp.Exit"), OnExit);

            trayIcon = new NotifyIcon();
            trayIcon.Text =(string)App.Current.FindResource("PCFresh.TrayApp.Description");
            // The icon is read from icon.ico in the application path, joined with a backslash.
            trayIcon.Icon = new System.Drawing.Icon(ApplicationPathHelper.GetApplicationPath() + "\\icon.ico");
            AbstractApplication.Log.Info(ApplicationPathHelper.GetApplicationPath().ToUpper());

            trayIcon.BalloonTipTitle = (string)App.Current.FindResource("PCFresh.TrayApp.Description");
            trayIcon.BalloonTipText = (string)App.Current.FindResource("PCFresh.TrayApp.Description");
            // Both the balloon title and its text use the description string; 5000 is the timeout
            // in milliseconds.
            trayIcon.ShowBalloonTip(5000);

            trayIcon.DoubleClick += trayIcon_MouseDoubleClick;

            trayIcon.ContextMenu = trayMenu;
            trayIcon.Visible = true;
        }

        private Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Hides the form and keeps it off the taskbar before the base load runs, so only the
            // tray icon shows.
            Visible = false;
            ShowInTaskbar = false;

            base.OnLoad(e);
        }

        private void OnExit(object sender, EventArgs e)
        {
            // Closes the main window first, then disposes this form. Through the Dispose override
            // below, that also disposes the tray icon.
            App.Current.MainWindow.Close();
            base.Dispose();
        }

        private async void StartPowerNowModeManually(object sender, EventArgs e)
        {

             // Awaits the tray run of PowerNow, then labels the item from Configuration.IsActive
             // as it is after the call. The text names the next action: Stop when active, Start
             // otherwise.
             bool result = await this.pnViewModel.ExecutePowerFromSystemTray(false);

             MenuItem s = (MenuItem)sender;
             if (pnViewModel.Configuration.IsActive)
             {
                 s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.StopPowerNow");
             }
             else
             {
                 s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.StartPowerNow");
             }
        }

        private void ActivatePowerNowModeAutomatically(object sender, EventArgs e)
        {
            // Runs the background-watcher command with true, then labels the item from
            // Configuration.IsAuto as it stands afterwards.
            pnViewModel.SetBackgroundWatcherCommand.Execute(true);
            MenuItem s = (MenuItem)sender;

            if (pnViewModel.Configuration.IsAuto)
            {
                s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.DeactivateAutoPowerNow");
            }
            else
            {
                s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.ActivateAutoPowerNow");
            }
        }

        private void RunRAMOptimizer(object sender, EventArgs e)
        {
            // Runs one RAM optimization; this item's label is fixed, so nothing is relabeled.
            memoryViewModel.OptimizeNowCommand.Execute(null);
        }

        private void RunPeriodicRAMOptimizer(object sender, EventArgs e)
        {
            // Runs the scheduled-cleaner command, then labels the item from IsActive afterwards:
            // Deactivate when active, Activate otherwise.
            memoryViewModel.ScheduledCleanerCommand.Execute(null);
            MenuItem s = (MenuItem)sender;
            if (memoryViewModel.IsActive)
            {
                s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.DeactivateRAMOptimizer");
            }
            else
            {
                s.Text = (string)App.Current.FindResource("PCFresh.TrayApp.ActivateRAMOptimizer");
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // Only an explicit dispose frees the tray icon; the finalizer path leaves managed
            // objects to be collected.
            if (isDisposing)
            {
                trayIcon.Dispose();
            }

            base.Dispose(isDisposing);
        }

        private void trayIcon_MouseDoubleClick(object sender, EventArgs e)
        {
            // Setting Normal after Show brings a minimized or maximized window back at normal
            // size.
            App.Current.MainWindow.Show();
            App.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
        }
    }
}
