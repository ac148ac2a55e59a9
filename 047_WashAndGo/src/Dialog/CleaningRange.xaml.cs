/*
 * Lists the software found by Search.GetAllSoftwares as checkable items so the user can choose
 * what to clean, with select-all, a name filter and a reset. Loading runs off the UI thread. The
 * constructor and refreshList start a below-normal background thread that counts the children of
 * the first result node into maxNodes and then assigns Node. Node's setter adds one
 * SearchResultItem per child through Dispatcher.Invoke and advances the progress bar. m_baseResult
 * holds the full list for the filter to restore, m_searchresult holds the current matches, and
 * m_other optionally groups software that is not in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Forms.Cleaner;
using WashAndGo.Model;

namespace WashAndGo.Dialog
{
    public partial class CleaningRange : UserControl
    {
        /// <summary>
        /// Adds the number of direct children to maxNodes without recursing. It only accumulates,
        /// so callers set maxNodes to 0 first; Node's setter divides by it to scale progress.
        /// </summary>
        public void countNodes(IResultTreeNode node)
        {
            foreach (var cn in node.ChildNodes)
            {
                maxNodes++;
            }
        }

        public double maxNodes;
        #region member
        IResultTreeNode m_node;
        TreeViewItem m_other;
        public CleaningRange()
        {
            maxNodes = 0;
            InitializeComponent();
            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
            m_scanRegistry.IsChecked = App.Settings.ScanRegistry;
            // The pool work item only launches a dedicated thread. That thread runs the search at
            // below-normal priority and, as a background thread, does not keep the process alive.
            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    NorneZa.ErrorHandler erroHandler = Log.ErrorHandler;
                    new Thread(delegate()
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                        // The first child of the search root is the list source, and First throws
                        // if the root has none.
                        var cl = Search.GetAllSoftwares("WashAndGo", erroHandler).ChildNodes.First();
                        countNodes(cl);
                        Node = cl;
                    })
                    {
                        IsBackground = true
                    }.Start();
                }
            );
        }

        public string Title
        {
            get
            { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public bool ShowNotFoundItems
        { get; set; }

        public IResultTreeNode Node
        {
            get
            { return m_node; }
            set
            {
                // Runs on the worker thread, so every control change goes through
                // Dispatcher.Invoke. m_baseResult is replaced so the filter sees only the new
                // list.
                m_node = value;
                m_baseResult = new List<SearchResultItem>();
                Dispatcher.Invoke(delegate
                {
                    Cursor = System.Windows.Input.Cursors.Wait;
                    m_selectAll.IsEnabled = false;
                    m_search.IsEnabled = false;
                });
                // Example: with maxNodes 4 the bar shows 0, 25, 50 and 75 as items are added,
                // because count is raised after each update. The bar is hidden once the loop ends.
                double count = 0.0;
                foreach (var node in m_node.ChildNodes)
                {
                    Thread.Yield();
                    Dispatcher.Invoke(delegate
                    {
                        var item = new SearchResultItem(node);
                        m_baseResult.Add(item);
                        m_treeView.Items.Add(item);
                        m_Progress.Value = (100.0 / maxNodes) * count;
                    });
                    count++;
                }
                Dispatcher.Invoke(delegate
                {
                    m_treeView.Visibility = Visibility.Visible;
                    m_Progress.Visibility = Visibility.Hidden;
                });
                // add not found items
                if (ShowNotFoundItems)
                {
                    // The group node is created on the UI thread and kept in m_other, so the
                    // filter can append it again after clearing the tree.
                    Dispatcher.Invoke(delegate
                    {
                        m_other = new TreeViewItem { Header = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.all.nodes") };
                        m_treeView.Items.Add(m_other);
                    });
                    // Queries GetAllSoftwares again. Software nodes under its SEARCH child that
                    // the main list does not contain go into the group; the check uses Contains
                    // with the node type's equality.
                    var n = Search.GetAllSoftwares("WashAndGo", Log.ErrorHandler).GetChildNodeWithName("SEARCH");
                    foreach (var software in n.ChildNodes)
                    {
                        Thread.Yield();
                        if (software.TreeNodeType == ResultTreeNodeType.Software && !m_node.ChildNodes.Contains(software))
                            Dispatcher.Invoke(delegate
                            {
                                m_other.Items.Add(new SearchNotFoundResultItem(software));
                            });
                    }
                }
                // Re-enables the controls disabled at the start, including reset, which
                // refreshList turns off.
                Dispatcher.Invoke(delegate
                {
                    Cursor = System.Windows.Input.Cursors.Arrow;
                    m_selectAll.IsEnabled = true;
                    m_search.IsEnabled = true;
                    resetButton.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Refresh the node list
        /// </summary>
		public void refreshList()
        {
            // Touches controls directly, so it has to be called on the UI thread; the Invoke below
            // then runs at once.
            resetButton.IsEnabled = false;
            m_search.IsEnabled = false;
            Dispatcher.Invoke(delegate
            {
                m_treeView.Visibility = Visibility.Hidden;
                m_Progress.Visibility = Visibility.Visible;
                m_Progress.Value = 0;
            });
            // ItemsSource is detached first, because Items.Clear throws while a source is bound,
            // as it is after a filtered search.
            m_treeView.ItemsSource = null;
            m_treeView.Items.Clear();
            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    NorneZa.ErrorHandler erroHandler = Log.ErrorHandler;
                    new Thread(delegate()
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                        // After a one-second wait, maxNodes is reset and GetAllSoftwares is
                        // queried twice: once to count and once to supply Node.
                        Thread.Sleep(1000);
                        maxNodes = 0;
                        countNodes(Search.GetAllSoftwares("WashAndGo", erroHandler).ChildNodes.First());
                        Node = Search.GetAllSoftwares("WashAndGo", erroHandler).ChildNodes.First();
                    })
                    {
                        IsBackground = true
                    }.Start();
                }
            );
        }
        #endregion
        #region event
        /// <summary>
        /// set language 
        /// </summary>
        private void setLang()
        {
            try
            {
                Title = App.Settings.GetTranslatedString("dlg.forms.settings.cleanselection.title");
                m_info.Text = App.Settings.GetTranslatedString("dlg.forms.settings.cleanselection.text");
                m_selectAllText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.select.all");
                m_scanRegistryText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.scan.registry");
                m_searchButtonText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.search");
                m_resetText.Text = App.Settings.GetTranslatedString("btn.cleaning.reset");
            }
            catch { }
        }

        /// <summary>
        /// Checks every top-level SearchResultItem; the not-found group is a plain TreeViewItem and
        /// is skipped. Then it disables the problematic rules on the current search.
        /// </summary>
        private void m_selectAll_Checked(object sender, RoutedEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Wait;
            foreach (TreeViewItem item in m_treeView.Items)
                if (item is SearchResultItem)
                    (item as SearchResultItem).IsChecked = true;
            Cursor = System.Windows.Input.Cursors.Arrow;
            RuleExceptions excep = new RuleExceptions(Main.CurrentSearch);
            excep.DisableProblematicRules();
        }

        /// <summary>
        /// Only clears the checkboxes; rules disabled by select-all stay disabled.
        /// </summary>
        private void m_selectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Wait;
            foreach (TreeViewItem item in m_treeView.Items)
                if (item is SearchResultItem)
                    (item as SearchResultItem).IsChecked = false;
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Clears all blacklisted ids on the current search, applies the rule exceptions again,
        /// clears the first-start flag, then reloads the list in the background.
        /// </summary>
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            Main.CurrentSearch.ResetAllBlackListedIds();
            RuleExceptions excep = new RuleExceptions(Main.CurrentSearch);
            excep.setExceptions();
            App.Settings.IsFirstStart = false;
            refreshList();
        }


        /// <summary>
        /// The choice is written to the settings at once, with no separate save step.
        /// </summary>
        private void m_scanRegistry_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.ScanRegistry = true;
        }

        private void m_scanRegistry_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.ScanRegistry = false;
        }

        List<SearchResultItem> m_searchresult = new List<SearchResultItem>();
        List<SearchResultItem> m_baseResult;

        /// <summary>
        /// Matches from the last filter get IsSearchResult set to false before the list is emptied.
        /// An empty or whitespace query restores every base item plus the not-found group. Other
        /// text keeps the items whose AppName contains it, ignoring case: "off" matches "Office".
        /// The not-found group is never part of filtered results. Exceptions are swallowed and the
        /// cursor is reset.
        /// </summary>
        private void m_search_Click(object sender, RoutedEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                foreach (var item in m_searchresult)
                {
                    item.IsSearchResult = false;
                }
                m_searchresult.Clear();
                if (String.IsNullOrWhiteSpace(m_searchTextBox.Text))
                {
                    m_treeView.ItemsSource = null;
                    m_treeView.Items.Clear();
                    foreach (var item in m_baseResult)
                    {
                        m_treeView.Items.Add(item);
                    }

                    if (m_other != null)
                        m_treeView.Items.Add(m_other);
                }
                else
                {
                    string text = m_searchTextBox.Text.ToUpper();
                    foreach (var item in m_baseResult)
                    {
                        if (item.AppName.ToUpper().Contains(text))
                        {
                            m_searchresult.Add(item);
                        }
                    }
                    // Filtered results are bound through ItemsSource rather than added to Items,
                    // so the source is detached before the next clear.
                    m_treeView.ItemsSource = null;
                    m_treeView.Items.Clear();
                    m_treeView.ItemsSource = m_searchresult;
                }
            }
            catch { }
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Enter runs the search only while the search button is enabled, so a key press during
        /// loading does nothing. Null arguments are passed because the click handler does not read
        /// them.
        /// </summary>
        private void m_searchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && m_search.IsEnabled)
                m_search_Click(this, null);
        }
        #endregion
    }
}
