using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Backup.Api;

namespace Backup.View.Windows
{
    /// <summary>
    /// Repairs an archive that was left unclosed (its index is restored and appended again), showing the progress;
    /// closes itself when done.
    /// </summary>
    public class RepairViewer : Window
    {
        private readonly ProgressBar _progress = new ProgressBar { Height = 20, Maximum = 1 };

        public RepairViewer(string path)
        {
            Language language = App.CurrentLanguage;
            Title = language.RepairViewer_Title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Margin = new Thickness(20), Width = 400 };
            panel.Children.Add(new TextBlock { Text = string.Format(language.RepairViewer_Text, Path.GetFileName(path)), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(_progress);
            Content = panel;

            Loaded += (sender, e) => ThreadPool.QueueUserWorkItem(state =>
            {
                Exception error = null;
                try
                {
                    Indexer.Repair(path, (offset, count) => Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _progress.Maximum = Math.Max(1, count);
                        _progress.Value = offset;
                    })));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    if (error != null) MsgBox.Show(error.Message, 0, 0);
                    Close();
                }));
            });
        }
    }
}
