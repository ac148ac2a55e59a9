/*
 * Edits an integer through a scroll bar and a text box kept in step. Scroll bar changes are
 * rounded to whole numbers, shown in the text box and reported through ValueChanged. Typed text is
 * parsed back into the scroll bar, whose Minimum and Maximum bound the value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for VisualInteger.xaml
    /// </summary>
    public partial class VisualInteger : UserControl
    {
        public int Maximum
        {
            get { return (int) m_scrollBar.Maximum; }
            set { m_scrollBar.Maximum = value; }
        }

        public int Minimum
        {
            get { return (int) m_scrollBar.Minimum; }
            set { m_scrollBar.Minimum = value; }
        }

        public int Value
        {
            get { return (int) m_scrollBar.Value; }
            set { m_scrollBar.Value = value; }
        }
        public event EventHandler ValueChanged;

        public VisualInteger()
        {
            InitializeComponent();

        }

        private void display()
        {
            m_textBox.Text = Value.ToString();
        }

        private void m_scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var change = e.NewValue - e.OldValue;
            // Moves of less than half a unit are pushed to the next whole number in their
            // direction: 5 to 4.9 gives Ceiling(4.9) - 1 = 4, and 5 to 5.1 gives 5 + 1 = 6.
            if (change < 0.5 && change > -0.5)
            {
                if (e.NewValue < e.OldValue)
                {
                    m_scrollBar.Value = Math.Ceiling(e.NewValue) - 1;
                }
                else if (e.NewValue > e.OldValue)
                {
                    m_scrollBar.Value = Value + 1;
                }
            }
            display();
            if (ValueChanged != null)
                ValueChanged(this, null);
        }

        private void m_textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(m_textBox.Text))
                return;
            try
            {
                // Text that does not parse or is out of range brings back the current value; blank
                // text is left alone so typing can continue.
                Value = Int32.Parse(m_textBox.Text);
            }
            catch
            {
                display();
            }
        }
    }
}
