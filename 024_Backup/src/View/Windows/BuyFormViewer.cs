using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Windows
{
    /// <summary>
    /// The trial form of a basic licence: it offers the full version (the shop page opens on "yes"). No trial or
    /// purchase record can be had here, so the trial counts as over and Check answers false: a basic licence closes.
    /// </summary>
    public class BuyFormViewer : Window
    {
        private BuyFormViewer()
        {
            Language language = App.CurrentLanguage;
            Title = language.Buy_Title;
            Width = 440;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var yes = new Button { Content = language.Buy_YesTitle, IsDefault = true, MinWidth = 100, ToolTip = language.Buy_YesText };
            yes.Click += (sender, e) =>
            {
                try
                {
                    Process.Start(language.Buy_Link);
                }
                catch (System.Exception ex)
                {
                    MsgBox.Show(ex.Message, 0, 0);
                }
                Close();
            };
            var no = new Button { Content = language.Buy_NoTitle, IsCancel = true, MinWidth = 100, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(yes);
            buttons.Children.Add(no);

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = language.Buy_InfoText2, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(buttons);
            Content = panel;
        }

        public static bool Check()
        {
            new BuyFormViewer().ShowDialog();
            return false;
        }
    }
}
