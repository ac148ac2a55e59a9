using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Backup.View.Controls
{
    /// <summary>
    /// A large tab button with a text; the selected one is highlighted.
    /// </summary>
    public class BigButton : Border
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(BigButton), new FrameworkPropertyMetadata(false, (d, e) => ((BigButton)d).Background = (bool)e.NewValue ? Brushes.LightSteelBlue : Brushes.Transparent));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BigButton), new FrameworkPropertyMetadata(null, (d, e) => ((BigButton)d)._text.Text = (string)e.NewValue));

        private readonly TextBlock _text = new TextBlock { FontSize = 16, Margin = new Thickness(16, 8, 16, 8), IsHitTestVisible = false };

        public BigButton()
        {
            Background = Brushes.Transparent;
            Cursor = Cursors.Hand;
            Child = _text;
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
    }
}
