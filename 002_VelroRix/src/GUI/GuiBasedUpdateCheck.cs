using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using AbDefault.Model.AbApi;
using AbFlexTrans;

namespace VelroRix.GUI
{
    /// <summary>
    /// The dialog of a found update: it names the new version and, on "download", downloads its setup from the
    /// url the update API gave and starts it.
    /// </summary>
    public class GuiBasedUpdateCheck : Window
    {
        public GuiBasedUpdateCheck(ManualUpdateCheck updateCheck, LanguageInfo language)
        {
            Title = Text(language, "update.title");
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var info = new TextBlock
            {
                Text = string.Format(Text(language, "update.text"), (string)updateCheck.UpdateInfo.Data["version"]),
                TextWrapping = TextWrapping.Wrap
            };
            var progress = new ProgressBar { Height = 8, IsIndeterminate = true, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 10, 0, 0) };
            var download = new Button { Content = Text(language, "update.download"), IsDefault = true, MinWidth = 100 };
            var cancel = new Button { Content = Text(language, "update.cancel"), IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            download.Click += (sender, e) =>
            {
                download.IsEnabled = false;
                progress.Visibility = Visibility.Visible;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Exception error = null;
                    try
                    {
                        new DefaultDownloadUpdateHandler().Execute(updateCheck.UpdateInfo);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (error != null) MessageBox.Show(error.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        Close();
                    }));
                });
            };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(download);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(info);
            panel.Children.Add(progress);
            panel.Children.Add(buttons);
            Content = panel;
        }

        private static string Text(LanguageInfo language, string key)
        {
            return language == null ? key : language.GetEntry(key);
        }
    }
}
