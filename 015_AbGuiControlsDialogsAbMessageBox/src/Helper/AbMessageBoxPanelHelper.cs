using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AbGui.Controls.Dialogs.AbMessageBox.View;

namespace AbGui.Controls.Dialogs.AbMessageBox.Helper
{
    /// <summary>
    /// Finds the message box panels of a window, or adds one to the main window.
    /// A panel's Level is its depth in the visual tree; the highest panel is the one nearest the window.
    /// </summary>
    public static class AbMessageBoxPanelHelper
    {
        public static void FindAbMessageBoxPanels(Window window, ref List<AbMessageBoxPanel> panels)
        {
            if (window != null)
            {
                Find(window, 0, panels);
            }
        }

        /// <summary>
        /// Lays a new panel over the main window's content.
        /// </summary>
        public static AbMessageBoxPanel AddMessageBoxPanelToVisualTree()
        {
            var window = Application.Current.MainWindow;
            var content = window.Content as UIElement;
            window.Content = null;
            var grid = new Grid();
            if (content != null)
            {
                grid.Children.Add(content);
            }
            var panel = new AbMessageBoxPanel { Level = 1 };
            grid.Children.Add(panel);
            window.Content = grid;
            return panel;
        }

        public static AbMessageBoxPanel GetHighestPanel(List<AbMessageBoxPanel> panels)
        {
            return panels.OrderBy(p => p.Level).FirstOrDefault();
        }

        private static void Find(DependencyObject parent, int level, List<AbMessageBoxPanel> panels)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is AbMessageBoxPanel panel)
                {
                    panel.Level = level + 1;
                    panels.Add(panel);
                }
                Find(child, level + 1, panels);
            }
        }
    }
}
