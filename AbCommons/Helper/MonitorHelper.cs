using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace AbCommons.Helper
{
    /// <summary>
    /// One connected monitor: its working area (without the taskbar), in screen coordinates.
    /// </summary>
    public class MonitorInfo
    {
        public Rect WorkingArea { get; set; }

        public bool IsPrimary { get; set; }
    }

    /// <summary>
    /// Placing windows on the connected monitors.
    /// </summary>
    public static class MonitorHelper
    {
        public static List<MonitorInfo> GetAllMonitors()
        {
            return Screen.AllScreens.Select(s => new MonitorInfo
            {
                WorkingArea = new Rect(s.WorkingArea.Left, s.WorkingArea.Top, s.WorkingArea.Width, s.WorkingArea.Height),
                IsPrimary = s.Primary
            }).ToList();
        }

        /// <summary>
        /// The monitor whose working area holds the point, or null.
        /// </summary>
        public static MonitorInfo GetMonitorFromPoint(List<MonitorInfo> monitors, double x, double y)
        {
            return monitors.FirstOrDefault(m => m.WorkingArea.Contains(x, y));
        }

        public static bool IsRectangleCompletelyInMonitor(MonitorInfo monitor, Rect rectangle)
        {
            return monitor.WorkingArea.Contains(rectangle);
        }

        /// <summary>
        /// A rectangle of the given size centred in the monitor's working area, cut down to it; null when the
        /// monitor has no area.
        /// </summary>
        public static Rect? GetCenteredAppRectInMonitor(MonitorInfo monitor, double width, double height)
        {
            Rect area = monitor.WorkingArea;
            if (area.IsEmpty || area.Width <= 0 || area.Height <= 0)
            {
                return null;
            }
            width = Math.Min(width, area.Width);
            height = Math.Min(height, area.Height);
            return new Rect(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
        }
    }
}
