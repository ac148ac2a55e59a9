using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Backup.View.Controls
{
    /// <summary>
    /// A flat button: a text that leaves its mouse events to the handlers set on it, or runs its command (with its
    /// parameter) on a left click.
    /// </summary>
    public class EffectButton : Border
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EffectButton), new FrameworkPropertyMetadata(null, (d, e) => ((EffectButton)d)._text.Text = (string)e.NewValue));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EffectButton));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EffectButton));

        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };

        public EffectButton()
        {
            Background = Brushes.Transparent;
            Cursor = Cursors.Hand;
            Child = _text;
            MouseEnter += (s, e) => Background = Brushes.Gainsboro;
            MouseLeave += (s, e) => Background = Brushes.Transparent;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// A button with a command takes the click for itself, so a panel below (a title bar that drags its
        /// window) doesn't see it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Command == null) return;
            e.Handled = true;
            if (Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }
}
