/*
 * Tray tool-tip control whose ToolTipString dependency property is copied into its Tooltip text
 * block by a change callback. The constructor also stores the latest instance in a static field so
 * other code can reach it.
 */
using AbSettings;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BrowserMask.Controls
{
    public partial class TrayToolTip : UserControl
    {
        /// <summary>
        /// Overwritten by each new instance, so it refers to the most recently constructed one.
        /// </summary>
        public static TrayToolTip Instance;

        public TrayToolTip()
        {
            InitializeComponent();

            Instance = this;
        }

        /// <summary>
        /// Copies the value into the text block; a null value clears it.
        /// </summary>
        private static void ToolTipStringCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrayToolTip)d).Tooltip.Text = (string)e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public string ToolTipString
        {
            get { return (string)GetValue(ToolTipStringProperty); }
            set { SetValue(ToolTipStringProperty, value); }
        }
        public static DependencyProperty ToolTipStringProperty =
    DependencyProperty.Register("ToolTipString", typeof(string), typeof(TrayToolTip), new PropertyMetadata(new PropertyChangedCallback(ToolTipStringCallback)));
    }
}
