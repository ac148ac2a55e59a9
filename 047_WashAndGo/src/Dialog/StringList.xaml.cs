using System.Collections.Generic;
using System.Windows;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Shows a list of texts, such as the files a cleaning left.
    /// </summary>
    public partial class StringList : Window
    {
        public StringList(IEnumerable<string> lines)
        {
            InitializeComponent();
            m_list.ItemsSource = lines;
        }
    }
}
