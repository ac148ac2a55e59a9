using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Windows
{
    /// <summary>
    /// Asks for the password of a protected archive; closes with true on Ready. With "remember" ticked the password
    /// is kept in the program's password file for that archive.
    /// </summary>
    public class PasswordRequestViewer : Window
    {
        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
        private readonly PasswordBox _password = new PasswordBox();
        private readonly CheckBox _remember = new CheckBox { Margin = new Thickness(0, 10, 0, 0) };
        private string _file;

        public PasswordRequestViewer()
        {
            Language language = App.CurrentLanguage;
            Title = language.PasswordRequest_Title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _remember.Content = language.PasswordRequest_Remember;

            var ready = new Button { Content = language.PasswordRequest_Ready, IsDefault = true, MinWidth = 80 };
            ready.Click += (sender, e) =>
            {
                if (_remember.IsChecked == true)
                {
                    try
                    {
                        Settings.SetPassword(_file, Password);
                    }
                    catch (Exception ex)
                    {
                        MsgBox.Show(ex.Message, 0, 0);
                    }
                }
                DialogResult = true;
            };
            var cancel = new Button { Content = language.PasswordRequest_Cancel, IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(ready);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(20), Width = 360 };
            panel.Children.Add(_text);
            panel.Children.Add(new TextBlock { Text = language.PasswordRequest_Password });
            panel.Children.Add(_password);
            panel.Children.Add(_remember);
            panel.Children.Add(buttons);
            Content = panel;
            Loaded += (sender, e) => _password.Focus();
        }

        public string Password
        {
            get { return _password.Password; }
        }

        public void SetBackupFile(string filename)
        {
            _file = filename;
            _text.Text = string.Format(App.CurrentLanguage.PasswordRequest_Text2, Path.GetFileName(filename));
        }
    }
}
