using System.Windows;
using System.Windows.Controls.Primitives;
using H.NotifyIcon;

namespace AbGui.NotifyIcon
{
    /// <summary>
    /// The program's tray icon, which also shows its notification balloons.
    /// </summary>
    public class NotificationScheduler : TaskbarIcon
    {
        private static NotificationScheduler _instance;

        public static NotificationScheduler Instance => _instance ?? (_instance = new NotificationScheduler());

        /// <summary>
        /// Shows the element as a balloon over the tray icon for the given milliseconds.
        /// </summary>
        public void Balloon(UIElement balloon, int timeout, PopupAnimation animation)
        {
            ShowCustomBalloon(balloon, animation, timeout);
        }
    }
}
