using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Backup.View.Controls
{
    /// <summary>
    /// A check box with a text that turns on or off when it is clicked, before the mouse handlers set on it or its
    /// panel see the click.
    /// </summary>
    public class CheckboxButton : Border
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(CheckboxButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CheckboxButton));

        public CheckboxButton()
        {
            Background = Brushes.Transparent;
            Cursor = Cursors.Hand;
            Padding = new Thickness(4);
            var box = new CheckBox { IsHitTestVisible = false };
            box.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected") { Source = this });
            box.SetBinding(ContentControl.ContentProperty, new Binding("Text") { Source = this });
            Child = box;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsSelected = !IsSelected;
            base.OnMouseLeftButtonDown(e);
        }
    }
}
