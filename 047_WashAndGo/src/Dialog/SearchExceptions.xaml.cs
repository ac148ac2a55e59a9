using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Edits the search exceptions of the settings: the checked ones are passed over by the search.
    /// </summary>
    public partial class SearchExceptions : UserControl
    {
        public SearchExceptions()
        {
            InitializeComponent();
            m_list.ItemsSource = App.Settings.SearchExceptions;
        }

        private void m_add_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(m_text.Text))
                return;
            App.Settings.SearchExceptions.Add(new SearchException { IsChecked = true, Text = m_text.Text.Trim() });
            m_text.Clear();
            m_list.Items.Refresh();
        }

        private void m_remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_list.SelectedItem is SearchException exception)
            {
                App.Settings.SearchExceptions.Remove(exception);
                m_list.Items.Refresh();
            }
        }
    }
}
