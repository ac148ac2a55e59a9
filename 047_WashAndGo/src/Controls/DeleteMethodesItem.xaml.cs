/*
 * A simple item control that shows a title and a description, both exposed as properties.
 */
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for DeleteMethodesItem.xaml
    /// </summary>
    public partial class DeleteMethodesItem : UserControl
    {
        /// <summary>
        /// Title and Text read and write the XAML text blocks directly, with no backing fields.
        /// </summary>
        public string Title { get { return m_title.Text; } set { m_title.Text = value; } }
        public string Text { get { return m_text.Text; } set { m_text.Text = value; } }

        public DeleteMethodesItem()
        {
            InitializeComponent();
        }
    }
}
