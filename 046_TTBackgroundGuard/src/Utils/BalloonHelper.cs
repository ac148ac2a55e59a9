using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using AbSettings;
using TTCommons;

namespace TTBackgroundGuard.Utils
{
    /// <summary>
    /// Tells the user of a change a watcher found, in a balloon over the tray icon, with a button that runs the
    /// watcher's remedy and one that hides notices of this kind from then on (kept in G.Sk as
    /// "IgnoreNotification.TTBG.*", which the tray's "reset notifications" removes).
    /// </summary>
    internal static class BalloonHelper
    {
        private const string IgnorePrefix = "IgnoreNotification.TTBG.";
        private const int BalloonTimeout = 30000;

        /// <summary>
        /// Puts a notice on the screen: its text, its button's text and action, and the action of "don't show
        /// again". The tray icon's balloon.
        /// </summary>
        internal static Action<string, string, Action, Action> Show = ShowBalloon;

        public static void NotifyHomepageChanged(BrowserType browserType, string homepage, bool canRevert, Action action)
        {
            Notify("Homepage." + browserType, Text("HomepageChanged", Name(browserType), homepage), canRevert, action);
        }

        public static void NotifySearchProviderAdded(BrowserType browserType, string name, bool canRevert, Action action)
        {
            Notify("SearchProvider." + browserType, Text("SearchProviderAdded", Name(browserType), name), canRevert, action);
        }

        public static void NotifyShortcutChanged(BrowserType browserType, string path, string arguments, Action action)
        {
            Notify("Shortcut." + browserType, Text("ShortcutChanged", Name(browserType), path, arguments), false, action);
        }

        private static void Notify(string kind, string message, bool canRevert, Action action)
        {
            string ignoreKey = IgnorePrefix + kind;
            if (G.Sk.GetValue(ignoreKey, false))
            {
                G.log("Notification not shown (ignored by the user): " + message);
                return;
            }
            Show(message, Text(canRevert ? "Undo" : "Fix"), action, () => G.Sk.SetEntry(ignoreKey, true));
        }

        private static string Name(BrowserType browserType)
        {
            return browserType == BrowserType.InternetExplorer ? "Internet Explorer"
                : browserType == BrowserType.ChromeShortcut ? "Chrome" : browserType.ToString();
        }

        private static string Text(string key, params object[] args)
        {
            return string.Format(G.Language.GetEntry(ToolbarTerminator.Language.Prefix + key), args);
        }

        private static void ShowBalloon(string message, string buttonText, Action action, Action ignore)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                buttons.Children.Add(BalloonButton(buttonText, action));
                buttons.Children.Add(BalloonButton(Text("DontShowAgain"), ignore));
                var panel = new StackPanel();
                panel.Children.Add(new TextBlock { Text = G.S.ApplicationTitle, FontWeight = FontWeights.Bold });
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 320, Margin = new Thickness(0, 5, 0, 5) });
                panel.Children.Add(buttons);
                var balloon = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(10), Child = panel };
                C.N.Balloon(balloon, BalloonTimeout, PopupAnimation.Slide);
            }));
        }

        private static Button BalloonButton(string text, Action action)
        {
            var button = new Button { Content = text, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (o, e) =>
            {
                C.N.CloseBalloon();
                action();
            };
            return button;
        }
    }
}
