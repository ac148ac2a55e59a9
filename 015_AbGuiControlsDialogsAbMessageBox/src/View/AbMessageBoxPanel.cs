/*
 * Provides a stretching host for in-window message boxes. Its content is a Grid exposed as
 * MainPanel, which receives the message box controls, and a string Identifier lets callers pick
 * this panel by name.
 */
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;

namespace AbGui.Controls.Dialogs.AbMessageBox.View
{
    /// <summary>
    /// represents a panel, on which message boxes are shown
    /// </summary>
    public class AbMessageBoxPanel : ContentControl
    {
        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(nameof(Identifier), typeof(string), typeof(AbMessageBoxPanel));

        public Grid MainPanel { get; }

        public AbMessageBoxPanel()
        {
            // In design mode the panel is collapsed and takes no space.
            if(DebugHelper.IsDesignTime())
                Visibility = Visibility.Collapsed;
            
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            MainPanel = new Grid();
            Content = MainPanel;
        }

        internal int Level { get; set; }

        public string Identifier
        {
            get { return (string) GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        /// <summary>
        /// Example: Identifier "main" with Level 2 gives "main, 2"; a blank Identifier falls back
        /// to the base ToString text.
        /// </summary>
        public override string ToString()
        {
            var id = Identifier;
            if (string.IsNullOrWhiteSpace(id))
                id = base.ToString();
            return id + ", " + Level;
        }
    }
}
