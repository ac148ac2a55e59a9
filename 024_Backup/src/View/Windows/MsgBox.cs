using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Windows
{
    /// <summary>
    /// The program's message box: a text, an optional title and a row of buttons. Show returns true for OK or Yes,
    /// false for No or Cancel and null when the box is closed otherwise; a width or height of 0 sizes it to its text.
    /// </summary>
    public class MsgBox : Window
    {
        public enum Buttons
        {
            Ok,
            OkCancel,
            YesNo
        }

        /// <summary>
        /// A button with its own text and click handler; the box closes after the handler.
        /// </summary>
        public class CustomButton
        {
            public string Text { get; set; }

            public RoutedEventHandler Click { get; set; }
        }

        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        private MsgBox(string text, string title, int width, int height)
        {
            Title = string.IsNullOrEmpty(title) ? App.APPLICALTION_NAME : title;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible && Application.Current.MainWindow != this)
                Owner = Application.Current.MainWindow;
            if (width > 0 && height > 0)
            {
                Width = width;
                Height = height;
            }
            else
            {
                SizeToContent = SizeToContent.WidthAndHeight;
            }
            var panel = new DockPanel { Margin = new Thickness(16) };
            DockPanel.SetDock(_buttons, Dock.Bottom);
            panel.Children.Add(_buttons);
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 480, Margin = new Thickness(0, 0, 0, 16) });
            Content = panel;
        }

        private void AddButton(string text, bool? result, RoutedEventHandler click = null)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = result == true };
            button.Click += (sender, e) =>
            {
                if (click != null) click(sender, e);
                if (result == null) Close();
                else DialogResult = result;
            };
            _buttons.Children.Add(button);
        }

        public static bool? Show(string text)
        {
            return Show(text, "", Buttons.OkCancel, 0, 0);
        }

        public static bool? Show(string text, int width, int height)
        {
            return Show(text, "", Buttons.Ok, width, height);
        }

        public static bool? Show(string text, string title, Buttons buttons, int width, int height)
        {
            var box = new MsgBox(text, title, width, height);
            Language language = App.CurrentLanguage;
            if (buttons == Buttons.YesNo)
            {
                box.AddButton(language.MsgBox_Yes, true);
                box.AddButton(language.MsgBox_No, false);
            }
            else
            {
                box.AddButton(language.MsgBox_OK, true);
                if (buttons == Buttons.OkCancel) box.AddButton(language.MsgBox_Cancel, false);
            }
            return box.ShowDialog();
        }

        public static bool? Show(string text, string title, CustomButton[] buttons)
        {
            var box = new MsgBox(text, title, 0, 0);
            foreach (CustomButton button in buttons)
            {
                box.AddButton(button.Text, null, button.Click);
            }
            return box.ShowDialog();
        }
    }
}
