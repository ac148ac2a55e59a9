using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DeviceNotificationService;
using GuiUtils;

namespace Backup.View.Windows
{
    /// <summary>
    /// Checks that the file system of a volume can be read (its root folder is listed), while a window tells the
    /// user so.
    /// </summary>
    public class CheckDiskViewer : Window
    {
        private bool _result;

        private CheckDiskViewer(LogicalDisk disk)
        {
            Language language = App.CurrentLanguage;
            Title = language.CheckDisk_Title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Margin = new Thickness(20), Width = 360 };
            panel.Children.Add(new TextBlock { Text = language.CheckDisk_Text + " " + disk, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            var loader = new Loader();
            panel.Children.Add(loader);
            Content = panel;

            Loaded += (sender, e) =>
            {
                loader.Start();
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        Directory.GetFileSystemEntries(disk.DeviceID + Path.DirectorySeparatorChar);
                        _result = true;
                    }
                    catch (Exception)
                    {
                        _result = false;
                    }
                    Dispatcher.Invoke(new Action(Close));
                });
            };
        }

        public static bool CheckDisk(LogicalDisk disk)
        {
            var viewer = new CheckDiskViewer(disk);
            viewer.ShowDialog();
            return viewer._result;
        }
    }
}
