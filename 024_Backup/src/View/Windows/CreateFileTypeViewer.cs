using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Windows
{
    /// <summary>
    /// Creates a user file type: a name and its extensions ("jpg png" or ".jpg, .png"); closes with true once both
    /// are given, with the new type in FileType.
    /// </summary>
    public class CreateFileTypeViewer : Window
    {
        private readonly TextBox _name = new TextBox();
        private readonly TextBox _extensions = new TextBox();

        public CreateFileTypeViewer()
        {
            Language language = App.CurrentLanguage;
            Title = language.CFTV_Title;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current.MainWindow;

            var done = new Button { Content = language.CFTV_Done, IsDefault = true, MinWidth = 80 };
            done.Click += (sender, e) =>
            {
                string[] identifiers = _extensions.Text.Split(new[] { ' ', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(extension => "." + extension.TrimStart('*', '.').ToLower()).Distinct().ToArray();
                if (_name.Text.Trim().Length == 0 || identifiers.Length == 0) return;
                FileType = FileType.Create(true, _name.Text.Trim(), identifiers);
                DialogResult = true;
            };
            var cancel = new Button { Content = language.CFTV_Cancel, IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(done);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = language.CustomFileTypeHelp, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(new TextBlock { Text = language.CFTV_FileType });
            panel.Children.Add(_name);
            panel.Children.Add(new TextBlock { Text = language.CFTV_FileTypes, Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(_extensions);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public FileType FileType { get; private set; }
    }
}
