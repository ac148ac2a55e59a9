using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Talteto.Gui.Commons.Controls.FloatingNotification
{
    /// <summary>
    /// A row of notifications floating at the bottom right, each with a text and a progress bar, kept by id.
    /// Its methods may be called from any thread.
    /// </summary>
    public class HorizontalFloatingNotificationStack : StackPanel
    {
        private readonly Dictionary<Guid, Tuple<Border, TextBlock, ProgressBar>> _notifications = new Dictionary<Guid, Tuple<Border, TextBlock, ProgressBar>>();

        public HorizontalFloatingNotificationStack()
        {
            Orientation = Orientation.Horizontal;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            IsHitTestVisible = false;
        }

        /// <summary>Shows the notification, or changes its text when it is there.</summary>
        public void Show(Guid id, string text)
        {
            OnGuiThread(() =>
            {
                if (!_notifications.TryGetValue(id, out var notification))
                {
                    var textBlock = new TextBlock { Margin = new Thickness(0, 0, 0, 4) };
                    var progressBar = new ProgressBar { Height = 4, Minimum = 0, Maximum = 100 };
                    var panel = new StackPanel();
                    panel.Children.Add(textBlock);
                    panel.Children.Add(progressBar);
                    var border = new Border
                    {
                        Child = panel, Padding = new Thickness(8), Margin = new Thickness(4), Width = 220,
                        Background = SystemColors.InfoBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1)
                    };
                    notification = Tuple.Create(border, textBlock, progressBar);
                    _notifications[id] = notification;
                    Children.Add(border);
                }
                notification.Item2.Text = text;
            });
        }

        /// <summary>0 to 100.</summary>
        public void SetProgress(Guid id, double progress)
        {
            OnGuiThread(() =>
            {
                if (_notifications.TryGetValue(id, out var notification))
                {
                    notification.Item3.Value = progress;
                }
            });
        }

        public void Remove(Guid id)
        {
            OnGuiThread(() =>
            {
                if (_notifications.TryGetValue(id, out var notification))
                {
                    _notifications.Remove(id);
                    Children.Remove(notification.Item1);
                }
            });
        }

        private void OnGuiThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }
    }
}
