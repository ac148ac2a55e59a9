/*
 * A reusable link control whose two text properties read and write the title and info text blocks
 * defined in its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for CommandLink.xaml
    /// </summary>
    public partial class CommandLink : UserControl
    {

        public event EventHandler Click;

        /// <summary>
        /// Both properties pass straight through to the text blocks, so a value set here is what
        /// the UI shows, with no separate storage.
        /// </summary>
        public string Info { get { return m_info.Text; } set {  m_info.Text = value; } }
        public string Title { get {return m_text.Text; } set {m_text.Text = value;} }

        public CommandLink()
        {
            InitializeComponent();
        }
    }
}
