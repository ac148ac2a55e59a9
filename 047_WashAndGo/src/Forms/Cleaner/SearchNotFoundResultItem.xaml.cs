/*
 * Builds the tree a user checks after a cleaner search. Each child of the result node becomes a
 * checkable SearchResultItem whose checkbox drives the node's IgnoredByCleaner flag and cascades
 * to its child items. When ShowNotFoundItems is set, an extra branch lists software the search API
 * knows of but the result lacks, as SearchNotFoundResultItem entries. CheckSearchResult fills the
 * tree on a thread-pool thread, routing every control change through the Dispatcher, and keeps
 * select-all and search disabled until filling ends. Searching swaps the tree to a list of name
 * matches, and a blank search restores the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Forms.Cleaner
{
    public partial class SearchNotFoundResultItem : TreeViewItem
    {
        public SearchNotFoundResultItem(IResultTreeNode node)
        {
            this.InitializeComponent();
            var de = App.Settings.IsGermanLanguage;
            this.m_title.Text = node.GetDisplayName(de);
            // A node without an image keeps the image control as the XAML sets it; an image that
            // fails to load is hidden rather than breaking construction of the item.
            if (node.Image != null)
            {
                try
                {
                    this.m_image.Source = new BitmapImage(node.Image);
                    this.m_image.Visibility = Visibility.Visible;
                }
                catch (Exception)
                {                    
                    this.m_image.Visibility = Visibility.Hidden;                    
                }
            }
        }
    }

    public partial class SearchResultItem : TreeViewItem
    {
        IResultTreeNode m_node;

        public string AppName { get; set; }

        /// <summary>
        /// Checked means the node is not ignored by the cleaner, so the getter is the inverse of
        /// the node's flag.
        /// </summary>
        public bool IsChecked
        {
            get { return !this.m_node.IgnoredByCleaner; }
            set
            {
                // The flag equals the new value only when the requested state differs from the
                // current one, so an unchanged state does nothing. A change also sets the
                // checkbox, which raises Checked or Unchecked and cascades to child items.
                if (this.m_node.IgnoredByCleaner == value)
                {
                    this.m_node.IgnoredByCleaner = !value;
                    this.m_checkBox.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// Whether the item counts as a search hit is held only in the title's font weight: bold
        /// means a hit.
        /// </summary>
        public bool IsSearchResult
        {
            get
            {
                return this.m_title.FontWeight == FontWeights.Bold;
            }
            set
            {
                if (value)
                {
                    this.m_title.FontWeight = FontWeights.Bold;
                }
                else
                {
                    this.m_title.FontWeight = FontWeights.Regular;
                }
            }
        }

        private BitmapImage m_bitmap;

        /// <summary>
        /// Loads the bitmap lazily and caches it. A failed load returns null without caching, so
        /// the next read tries again.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (this.m_bitmap == null)
                {
                    try
                    {
                        this.m_bitmap = new BitmapImage(this.m_node.Image);
                    }
                    catch (Exception)
                    {                        
                        return null;
                    }
                }
                return this.m_bitmap;
            }
        }

        public string SizeText
        {
            get;
            private set;
        }

        public SearchResultItem(IResultTreeNode node)
        {
            this.m_node = node;
            this.InitializeComponent();

            this.AppName = node.GetDisplayName(App.Settings.IsGermanLanguage);

            // Data bindings on this item resolve against its own properties, such as AppName and
            // SizeText.
            this.DataContext = this;

            if (node.TreeNodeType == ResultTreeNodeType.Software)
            {
                // The total is scaled by 1024 at most twice to pick one of three translated
                // formats, each given the child count and the value with two decimals. For
                // example, 2048 fails the first test; the condition divides it to 2, so the second
                // format gets "2.00". 3145728 becomes 3072, then 3, so the third format is used.
                float size = node.CleanDataSize + this.m_node.GetAllSubnodesOfType(ResultTreeNodeType.ExecutableFile).Count();
                if (size > 0)
                {
                    if (size < 1024)
                    {
                        this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.1"), node.ChildNodes.Count(), size.ToString(".00"));
                    }
                    else if ((size /= 1024) < 1024)
                    {
                        this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.2"), node.ChildNodes.Count(), size.ToString(".00"));
                    }
                    else
                    {
                        size /= 1024;
                        this.SizeText = string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.3"), node.ChildNodes.Count(), size.ToString(".00"));
                    }
                }

                // The registry count is appended even when no size text was set, because
                // concatenating with a null string yields just the appended text.
                int regsEntries = this.m_node.GetAllSubnodesOfType(ResultTreeNodeType.RegistryKey).Count();
                if (regsEntries > 0)
                {
                    this.SizeText += string.Format(App.Settings.GetTranslatedString("dlg.forms.cleaner.main.sri.reg"), regsEntries);
                }
            }
        }

        /// <summary>
        /// Checking the box clears the ignore flag and pushes the same state to every child item.
        /// </summary>
        private void m_checkBox_Checked(object sender, RoutedEventArgs e)
        {
            this.m_node.IgnoredByCleaner = false;
            this.updateNodes();
        }

        private void m_checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.m_node.IgnoredByCleaner = true;
            this.updateNodes();
        }

        /// <summary>
        /// Setting a child's checkbox fires that child's own Checked or Unchecked handler, so the
        /// state spreads down the whole subtree.
        /// </summary>
        private void updateNodes()
        {
            this.Cursor = Cursors.Wait;
            foreach (var item in this.Items)
            {
                (item as SearchResultItem).m_checkBox.IsChecked = this.m_checkBox.IsChecked;
            }
            this.Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Interaktionslogik für CheckSearchResult.xaml
    /// </summary>
    public partial class CheckSearchResult : UserControl
    {
        /// <summary>
        /// Is Fired as soon as the user clicks on Okaay
        /// </summary>
        public event EventHandler Done;

        /// <summary>
        /// Is Fired as soon as the user clicks on Abort
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// Gets or sets the heading text in m_title; setLang overwrites it on each language change.
        /// </summary>
        public string Title
        {
            get { return this.m_title.Text; }
            set { this.m_title.Text = value; }
        }

        public bool ShowNotFoundItems
        {
            get;
            set;
        }

        private IResultTreeNode m_node;

        /// <summary>
        /// Parent of the not-found branch; it stays null unless ShowNotFoundItems was true when
        /// Node was set.
        /// </summary>
        private TreeViewItem m_other;

        /// <summary>
        /// Runs on a pool thread from the constructor. The loops run on that thread, but each
        /// control is created and added inside a synchronous Dispatcher.Invoke, because WPF
        /// controls belong to the UI thread. Each assignment starts a new m_baseResult.
        /// </summary>
        public IResultTreeNode Node
        {
            get { return this.m_node; }
            set
            {
                this.m_node = value;

                this.m_baseResult = new List<SearchResultItem>();

                // Show wait cursor
                this.Dispatcher.Invoke(() =>
                {                    
                    this.Cursor = Cursors.Wait;
                    this.m_selectAll.IsEnabled = false;
                    this.m_search.IsEnabled = false;
                });

                // Every direct child is wrapped as a top-level item and also kept in m_baseResult,
                // which a blank search later restores.
                foreach (IResultTreeNode softwareNode in this.m_node.ChildNodes)
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        SearchResultItem item = new SearchResultItem(softwareNode);
                        this.m_baseResult.Add(item);                       
                        this.m_treeView.Items.Add(item);
                    });
                }

                if (this.ShowNotFoundItems)
                {
                    // Add node for items not found.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.m_other = new TreeViewItem() { Header = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.all.nodes") };
                        this.m_treeView.Items.Add(this.m_other);
                    });
                    // Only Software-type nodes under the "SEARCH" child that the current result
                    // does not contain are listed; Contains uses the node type's equality.
                    foreach (var software in Api.Search.GetAllSoftwares("WashAndGo", Log.ErrorHandler).GetChildNodeWithName("SEARCH").ChildNodes)
                    {
                        if (software.TreeNodeType == ResultTreeNodeType.Software)
                        {
                            if (!m_node.ChildNodes.Contains(software))
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    this.m_other.Items.Add(new SearchNotFoundResultItem(software));
                                });
                            }
                        }
                    }
                }

                // Hide Wait cursor
                this.Dispatcher.Invoke(() =>
                {
                    this.Cursor = Cursors.Arrow;
                    this.m_selectAll.IsEnabled = true;
                    this.m_search.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// All top-level result items in load order, used to rebuild or filter the tree.
        /// </summary>
        private List<SearchResultItem> m_baseResult;

        /// <summary>
        /// Items that matched the last search; it becomes the tree's ItemsSource while a filter is
        /// active.
        /// </summary>
        private List<SearchResultItem> m_searchresult = new List<SearchResultItem>();

        /// <summary>
        /// Inits a new Instance of this Control.
        /// </summary>
        public CheckSearchResult(IResultTreeNode node, bool showNotFoundItems = true)
        {
            this.ShowNotFoundItems = showNotFoundItems;
            this.InitializeComponent();
            // The tree is filled half a second later on a pool thread, so the constructor returns
            // without waiting for the items to load.
            ThreadPool.QueueUserWorkItem((e) =>
            {
                System.Threading.Thread.Sleep(500);
                this.Node = node;
            });
            this.m_scanRegistry.IsChecked = App.Settings.ScanRegistry;


            // Relabels the control on each language change; the call below sets the labels once
            // now.
            App.Settings.LanguageChanged += (e, o) => { this.setLang(); };
            this.setLang();
        }

        /// <summary>
        /// Any exception while fetching a translation is swallowed, leaving the labels as they
        /// were.
        /// </summary>
        private void setLang()
        {
            try
            {
                this.Title = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.title");
                this.m_info.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.info");
                this.m_selectAllText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.select.all");
                this.m_okayText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.okay");
                this.m_scanRegistryText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.scan.registry");
                this.m_searchButtonText.Text = App.Settings.GetTranslatedString("dlg.forms.cleaner.csr.search");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the control without loading a node, so the tree stays empty and no not-found
        /// branch is made.
        /// </summary>
        public CheckSearchResult()
        {
            this.ShowNotFoundItems = false;
            this.InitializeComponent();
            this.m_scanRegistry.IsChecked = App.Settings.ScanRegistry;
            App.Settings.LanguageChanged += (e, o) => { this.setLang(); };
            this.setLang();
        }


        /// <summary>
        /// Raises Canceled with null event data when listeners exist.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Canceled != null)
            {
                this.Canceled(this, null);
            }
        }

        /// <summary>
        /// Raises Done with null event data when listeners exist.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (this.Done != null)
            {
                this.Done(this, null);
            }
        }

        /// <summary>
        /// Only top-level SearchResultItem entries are changed, and each cascades to its children.
        /// The not-found branch is skipped. While a filter is active, Items holds only the matches.
        /// </summary>
        private void m_selectAll_Checked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            foreach (var item in this.m_treeView.Items)
            {
                if (item is SearchResultItem)
                {
                    (item as SearchResultItem).IsChecked = true;
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        private void m_selectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            foreach (var item in this.m_treeView.Items)
            {
                if (item is SearchResultItem)
                {
                    (item as SearchResultItem).IsChecked = false;
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Keeps the stored setting and the running search's option in step.
        /// </summary>
        private void m_scanRegistry_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.ScanRegistry = true;
            Main.CurrentSearch.ScanRegistry = true;
        }

        private void m_scanRegistry_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.ScanRegistry = false;
            Main.CurrentSearch.ScanRegistry = false;
        }

        /// <summary>
        /// Clears the previous hits first. A blank query restores every base item plus the
        /// not-found branch; otherwise only base items whose display name contains the query,
        /// ignoring case, are shown. Errors are swallowed and the wait cursor is still reset.
        /// </summary>
        private void m_search_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                // Reset old Search Values   
                foreach (var old in this.m_searchresult)
                {
                    old.IsSearchResult = false;
                }
                this.m_searchresult.Clear();

                if (string.IsNullOrWhiteSpace(this.m_searchTextBox.Text))
                {
                    // Set new ItemsSource
                    this.m_treeView.ItemsSource = null;
                    this.m_treeView.Items.Clear();
                    foreach (var item in this.m_baseResult)
                    {
                        this.m_treeView.Items.Add(item);
                    }
                    if (this.m_other != null)
                    {
                        this.m_treeView.Items.Add(this.m_other);
                    }
                }
                else
                {
                    // Check for matches                  
                    string search = this.m_searchTextBox.Text.ToUpper();
                    // Both sides are upper-cased, so "fire" matches "Firefox". The not-found
                    // branch is left out of the filtered view.
                    foreach (var item in this.m_baseResult)
                    {
                        if (item.AppName.ToUpper().Contains(search))
                        {
                            this.m_searchresult.Add(item);
                        }                                              
                    }
                    // Set new ItemsSource
                    this.m_treeView.ItemsSource = null;
                    this.m_treeView.Items.Clear();
                    // A fully built plain list is assigned; later changes to it would not refresh
                    // the tree until the next assignment.
                    this.m_treeView.ItemsSource = this.m_searchresult;
                }
            }
            catch
            {
            }
            this.Cursor = Cursors.Arrow;
        }

        private void m_searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the search only while the button is enabled, so it does nothing during
            // loading.
            if (e.Key == Key.Return)
            {
                if (m_search.IsEnabled)
                {
                    this.m_search_Click(this, null);
                }
            }
        }

    }
}
