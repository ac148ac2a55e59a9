/*
 * Holds two text blocks, exposed as RedText and Text. The two-argument constructor runs
 * InitializeComponent through the parameterless one before it sets them.
 */
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for StatusItem.xaml
    /// </summary>
    public partial class StatusItem : UserControl
    {

        public string RedText
        {
            get { return m_redText.Text; }
            set { m_redText.Text  = value; }
        }

        public string Text
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public StatusItem(string redText, string text):this()
        {
            RedText = redText;
            Text = text;
        }

        public StatusItem()
        {
            InitializeComponent();
        }
    }
}
