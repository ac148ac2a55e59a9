using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Backup.View.Controls;

namespace Backup.View.Views
{
    /// <summary>
    /// Wizard page for a new plan: its name and, when the box is ticked, the password of its archive (typed twice).
    /// Ready hands on the password, or null for an unprotected archive.
    /// </summary>
    public class PasswordSetter : UserControl
    {
        public delegate void PasswordEventHandler(object sender, string password);

        public event EventHandler NaviBack;
        public event PasswordEventHandler Ready;

        private readonly CheckboxButton _protect = new CheckboxButton();
        private readonly PasswordBox _password = new PasswordBox { IsEnabled = false };
        private readonly PasswordBox _repeat = new PasswordBox { IsEnabled = false };
        private readonly TextBlock _attention = new TextBlock { Foreground = System.Windows.Media.Brushes.Firebrick, Visibility = Visibility.Collapsed };

        public PasswordSetter()
        {
            Language language = App.CurrentLanguage;
            var back = new EffectButton { Text = "<" };
            back.MouseDown += (sender, e) => { if (NaviBack != null) NaviBack(this, null); };
            var next = new EffectButton { Text = language.Next, HorizontalAlignment = HorizontalAlignment.Right };
            next.MouseDown += NextHandler;

            var name = new TextBox();
            name.SetBinding(TextBox.TextProperty, new Binding("Name") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _protect.Text = language.PasswordSetter_CheckBox;
            _protect.MouseDown += (sender, e) =>
            {
                _password.IsEnabled = _repeat.IsEnabled = _protect.IsSelected;
            };
            _attention.Text = language.OptionalAttentionText;

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(back);
            panel.Children.Add(new TextBlock { Text = language.PasswordSetter_Title1 + language.PasswordSetter_Title2, FontSize = 18, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(new TextBlock { Text = language.CreateBackup_BackupName });
            panel.Children.Add(name);
            panel.Children.Add(new TextBlock { Text = language.PasswordSetterTopic, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 16, 0, 4) });
            panel.Children.Add(_protect);
            panel.Children.Add(new TextBlock { Text = language.PasswordSetter_Password });
            panel.Children.Add(_password);
            panel.Children.Add(new TextBlock { Text = language.PasswordSetter_Password2 });
            panel.Children.Add(_repeat);
            panel.Children.Add(_attention);
            panel.Children.Add(next);
            Content = panel;
        }

        private void NextHandler(object sender, MouseButtonEventArgs e)
        {
            string password = null;
            if (_protect.IsSelected)
            {
                if (_password.Password.Length == 0 || _password.Password != _repeat.Password)
                {
                    _attention.Visibility = Visibility.Visible;
                    return;
                }
                password = _password.Password;
            }
            _attention.Visibility = Visibility.Collapsed;
            if (Ready != null) Ready(this, password);
        }
    }
}
