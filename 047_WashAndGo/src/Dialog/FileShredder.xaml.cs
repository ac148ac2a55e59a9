/*
 * Lets the user collect files and folders in a list and then shred them with one of eight deletion
 * methods offered in a combo box. The add buttons fill the list box with ListItem entries, and the
 * shred button confirms with the user, then runs the work on a thread-pool thread. That worker
 * expands folders into their files through getAllFiles, hands the paths to the static Shredder,
 * and removes the emptied folder trees through DeleteDirectory. Progress comes back through the
 * Shredder's static ProgressChanged event and is marshalled onto the UI thread. The cancel handler
 * calls Shredder.Abort while the overlay is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using WashAndGo.Api;

using System.Threading;
using WashAndGo.Controls;


namespace WashAndGo.Dialog
{
    public partial class FileShredder : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One row of the list box. It records the path, whether it is a single file or a folder to
        /// be expanded, and whether it takes part in shredding.
        /// </summary>
        private class ListItem
        {
            public bool Delete { get; set; }            

            public string Path { get; set; }

            private bool isFile = false;            

            /// <summary>
            /// Setting this also picks the row's Icon, so IsFile must be assigned for Icon to be
            /// non-null.
            /// </summary>
            public bool IsFile {
                get
                {
                    return isFile;
                }
                set
                {
                    isFile = value;
                    if (value)
                        Icon = s_file;
                    else
                        Icon = s_folder;
                }
            }

            private static BitmapImage s_file = new BitmapImage(new Uri("pack://application:,,,/WashAndGo;component/Images/2015/logdateien.png"));
            private static BitmapImage s_folder = new BitmapImage(new Uri("pack://application:,,,/WashAndGo;component/Images/2015/logdateien.png"));

            public BitmapImage Icon { get; private set; }
        }

        public FileShredder()
        {
            // Shows the wait cursor only while the XAML tree is being built.
            Cursor = System.Windows.Input.Cursors.Wait;
            InitializeComponent();
            Cursor = System.Windows.Input.Cursors.Arrow;

            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.fast.title"), Text = App.Settings.GetTranslatedString("deleteMethode.fast.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.gost.title"), Text = App.Settings.GetTranslatedString("deleteMethode.gost.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.dode.title"), Text = App.Settings.GetTranslatedString("deleteMethode.dode.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.dodece.title"), Text = App.Settings.GetTranslatedString("deleteMethode.dodece.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.bruce.schneider.title"), Text = App.Settings.GetTranslatedString("deleteMethode.bruce.schneider.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.vsitr.title"), Text = App.Settings.GetTranslatedString("deleteMethode.vsitr.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.peter.gutmann.title"), Text = App.Settings.GetTranslatedString("deleteMethode.peter.gutmann.text") });
            m_deleteMethodeComboBox.Items.Add(new DeleteMethodesItem() { Title = App.Settings.GetTranslatedString("deleteMethode.normal.title"), Text = App.Settings.GetTranslatedString("deleteMethode.normal.text") });
            // Index 7 is the eighth and last item added above, so it is the default selection.
            m_deleteMethodeComboBox.SelectedIndex = 7;

            // The event is static, so this handler is added once for every FileShredder that is
            // constructed.
            Shredder.Shredder.ProgressChanged += new Shredder.Shredder.ShredderProgressDelegate(m_shredder_ProgressChanged);

            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }

        private void setLang()
        {
            // Any failed lookup is swallowed, and the labels after it keep their previous text.
            try
            {
                m_title.Text = App.Settings.GetTranslatedString("dlg.filesshredder.title");
                m_infoText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.info");
                m_addfolderText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.add.folder");
                m_addFileText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.add.file");
                m_addElementText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.add.element");
                m_clearListText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.clear.list");
                m_shreddernNowText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.shreddern.now");
                m_filesRemoveText.Text = App.Settings.GetTranslatedString("dlg.filesshredder.files.remove");
            }
            catch { }
        }

        /// <summary>
        /// The Shredder raises this from the worker thread, so the progress bar is updated through
        /// the Dispatcher.
        /// </summary>
        private void m_shredder_ProgressChanged()
        {
            Dispatcher.Invoke(new ThreadStart(() => 
                { 
                    m_progressBar.Value = Shredder.Shredder.ShredderProgress; 
                }));
        }

        private void m_addFolder_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        m_listBox.Items.Add(new ListItem() { Delete = true, IsFile = false, Path = dlg.SelectedPath });
                    }
                    catch(Exception exc)
                    {
                        Log.ErrorHandler.LogException(exc);
                    }
                }
            }
            
        }

        private void m_addFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog() {Multiselect = true };

            if (dlg.ShowDialog() == true)
            {
                foreach (var filename in dlg.FileNames)
                {
                    m_listBox.Items.Add(new ListItem() { Delete = true, IsFile = true, Path = filename });
                }
            }
        }

        private void m_removeItem_Click(object sender, RoutedEventArgs e)
        {
            m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
        }

        private void m_clearList_Click(object sender, RoutedEventArgs e)
        {
            m_listBox.Items.Clear();
        }

        private void m_listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The remove button is enabled only while a row is selected.
            if (m_listBox.SelectedIndex == -1)
                m_removeItem.IsEnabled = false;
            else
                m_removeItem.IsEnabled = true;
        }

        private void m_shredderButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show(App.Settings.GetTranslatedString("msg.delete"), App.Settings.GetTranslatedString("msgtitle.delete"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Everything below runs off the UI thread. Each control access is wrapped in
                // Dispatcher.Invoke, which blocks until the UI thread has run the delegate.
                ThreadPool.QueueUserWorkItem(o =>
                    {
                        List<object> itemsCopy = null;
                        // This copy is a snapshot of the items, taken on the UI thread. It is
                        // enumerated off the UI thread while the list stays on screen under the
                        // overlay.
                        Dispatcher.Invoke(new ThreadStart(() => { m_info.Visibility = Visibility.Visible; itemsCopy = m_listBox.Items.Cast<object>().ToList(); m_progressBar.Value = 0; }));


                        // Any exception from gathering or shredding is shown as a message, and the
                        // final cleanup step still runs afterwards.
                        try
                        {
                            List<string> toDelete = new List<string>();
                            List<string> folders = new List<string>();
                            foreach (var item in itemsCopy)
                            {
                                // The else belongs to the inner IsFile test, so rows whose Delete
                                // is false are skipped entirely. A folder row adds every file
                                // found beneath it to toDelete, and the folder itself is kept for
                                // removal after shredding.
                                if (((WashAndGo.Dialog.FileShredder.ListItem)item).Delete)
                                    if (((WashAndGo.Dialog.FileShredder.ListItem)item).IsFile)
                                        toDelete.Add(((WashAndGo.Dialog.FileShredder.ListItem)item).Path);
                                    else
                                    {
                                        toDelete.AddRange(getAllFiles(((WashAndGo.Dialog.FileShredder.ListItem)item).Path));
                                        folders.Add(((WashAndGo.Dialog.FileShredder.ListItem)item).Path);
                                    }
                            }


                            Shredder.Shredder.Files = toDelete;
                            // SelectedIndex is a control property, so it is read on the UI thread.
                            // Adding 1 maps combo index 0 to enum value 1; the default index 7
                            // becomes value 8.
                            Dispatcher.Invoke(new ThreadStart(() =>
                            {

                                Shredder.Shredder.SetMethod((Shredder.Shredder.DeleteMethods)(m_deleteMethodeComboBox.SelectedIndex + 1), 0, 1, 1);
                                m_progressBar.Maximum = 100;
                            }));
                            Shredder.Shredder.Delete(true);

                            // Folders are removed only after their files have been shredded. The
                            // first failure is swallowed and ends the loop, so any folders after
                            // it stay in place.
                            try
                            {
                                foreach (var folder in folders)
                                    DeleteDirectory(folder);
                            }
                            catch (Exception) { }

                            // The difference is the count of paths the Shredder did not delete.
                            // For example, 10 queued and 7 deleted reports 3.
                            if(Shredder.Shredder.Files.Count > Shredder.Shredder.FilesDeleted.Count)
                            {
                                Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    System.Windows.MessageBox.Show(String.Format(App.Settings.GetTranslatedString("dlg.filesshredder.not.deleted.files"), Shredder.Shredder.Files.Count - Shredder.Shredder.FilesDeleted.Count));

                                }));
                            }
                        }
                        catch (Exception exc)
                        {
                            Dispatcher.Invoke(new ThreadStart(() =>
                            {

                                System.Windows.MessageBox.Show(exc.Message);

                            }));
                        }

                        // The list is emptied and the overlay hidden whether shredding succeeded
                        // or failed.
                        Dispatcher.Invoke(new ThreadStart(() => { m_listBox.Items.Clear(); m_info.Visibility = Visibility.Collapsed; }));

                    });
            }
        }

        /// <summary>
        /// Removes subdirectories depth-first before the directory itself. After an IOException or
        /// UnauthorizedAccessException the recursive delete is tried once more, and a second
        /// failure propagates to the caller.
        /// </summary>
        public void DeleteDirectory(string path)
        {
            foreach (string directory in Directory.GetDirectories(path))
            {
                DeleteDirectory(directory);
            }

            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                Directory.Delete(path, true);
            }
            catch (UnauthorizedAccessException)
            {
                Directory.Delete(path, true);
            }
        }


        /// <summary>
        /// Collects the full paths of every file under path, recursing into subdirectories. When
        /// access is denied, that directory contributes only what was gathered before the denial;
        /// other exception types propagate.
        /// </summary>
        private string[] getAllFiles(string path)
        {

            List<string> files = new List<string>();
            try
            {
                files.AddRange(Directory.GetFiles(path));
                foreach (string directory in Directory.GetDirectories(path))
                    files.AddRange(getAllFiles(directory));

            }
            catch (UnauthorizedAccessException){ }

            return files.ToArray();
        }

        private void m_cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shredder.Shredder.Abort();
        }

        private void m_BackButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Handle.GoToTools();
        }
    }
}
