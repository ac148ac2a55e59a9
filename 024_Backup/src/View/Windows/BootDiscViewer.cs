using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Backup.View.Windows
{
    /// <summary>
    /// The emergency disc: what a 1:1 drive image and its boot CD are for, and burning a boot CD image (.iso) with
    /// the disc image burner of Windows (isoburn.exe).
    /// </summary>
    public class BootDiscViewer : Window
    {
        public BootDiscViewer()
        {
            Language language = App.CurrentLanguage;
            Title = language.BootDisc_Title;
            Width = 520;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current.MainWindow;

            var burn = new Button { Content = language.BootDisc_BurnButton, MinWidth = 120 };
            burn.Click += (sender, e) => Burn();
            var cancel = new Button { Content = language.BootDisc_Cancel, IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(burn);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = language.BootDisc_Text, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = language.BootDisc_Note, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 12, 0, 0) });
            panel.Children.Add(new TextBlock { Text = language.BootDisc_NoteText, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(buttons);
            Content = panel;
        }

        private void Burn()
        {
            string burner = Path.Combine(Environment.SystemDirectory, "isoburn.exe");
            if (!File.Exists(burner))
            {
                MsgBox.Show(App.CurrentLanguage.BootDisc_NoISOTool, 0, 0);
                return;
            }
            var dialog = new OpenFileDialog { Filter = "ISO (*.iso)|*.iso" };
            if (dialog.ShowDialog(this) == true)
            {
                Process.Start(burner, "\"" + dialog.FileName + "\"");
            }
        }
    }
}
