using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using OWL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel that manages the data for the "OpenWith" tab
    /// </summary>
    public class OpenWithViewModel : BaseViewModel
    {
        /// <summary>
        /// Variable for storing the current list of entries, containing one type of entry ("*.pdf")
        /// </summary>
        private ObservableCollection<ApplicationEntry> _currentAppList;
        /// <summary>
        /// Variable for storing the string used for searching in the text box
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Variable for getting and setting the current list of entries, containing one type of entry ("*.pdf")
        /// </summary>
        public ObservableCollection<ApplicationEntry> CurrentAppList
        {
            // Each read reloads the entries of CurrentItem before returning the cached list; if
            // loading throws, the binding receives null instead of the list.
            get
            {
                //try to load the current entries
                try
                {
                    CurrentItem.LoadEntries();
                    return _currentAppList;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                SetProperty(ref _currentAppList, value);
            }
        }
        /// <summary>
        /// Controller for updating the list of entries to display
        /// </summary>
        private OpenWithListLogic owController;
        /// <summary>
        /// method for updating the list, when the extensions are updated
        /// </summary>
        /// <param name="obj">not used</param>
        /// <param name="args"></param>
        private void ExtensionInitializationFinished(object obj, System.EventArgs args)
        {
            // Called back by OpenWithListLogic when loading ends; the loading indicator is cleared
            // at the end even when no entries arrived.
            if (owController != null)
            {
                if (owController.Entries != null)
                {
                    // Replaces the empty placeholder view made in the constructor with a view over
                    // the loaded entries.
                    ListCollectionView = CollectionViewSource.GetDefaultView(owController.Entries);
                    // Extensions with the most associated programs come first.
                    SortDescription sd = new SortDescription("NumberOfApps", ListSortDirection.Descending);
                    ListCollectionView.SortDescriptions.Add(sd);
                    ListCollectionView.MoveCurrentToFirst();
                    // The filter is set after sorting, so the current search string applies at
                    // once.
                    ListCollectionView.Filter = new Predicate<object>(FilterForString);
                }
                else
                {
                    AbstractApplication.Log.Info("owController.Entries = null");
                }
            }
            else
            {
                AbstractApplication.Log.Info("owController = null");
            }
            IsLoading = false;
        }
        /// <summary>
        /// method for updating the list, when the entries are updated
        /// </summary>
        /// <param name="obj">not used</param>
        /// <param name="args"></param>
        private void CleaningFinished(object obj, System.EventArgs args)
        {
            IsCleaning = false;
        }
        /// <summary>
        /// Variable for getting and setting the string for searching, when a new value is given "set", the collection view is refreshed
        /// </summary>
        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                SetProperty(ref _searchString, value);
                //this will update the filtered items
                if (ListCollectionView != null)
                {
                    // The view caches the filter result, so it is refreshed here; before loading
                    // finishes the view is still the empty placeholder.
                    ListCollectionView.Refresh();
                }
            }
        }
        /// <summary>
        /// Variable for storing the list collection view, "listview"
        /// </summary>
        private ICollectionView _listCollectionView;
        /// <summary>
        /// Variable for getting and setting the collection view
        /// </summary>
        public ICollectionView ListCollectionView
        {
            get
            {
                return _listCollectionView;
            }
            set
            {
                SetProperty(ref _listCollectionView, value);
            }
        }
        private void setFilter()
        {
        }
        /// <summary>
        /// method for filtering the collection view after a string
        /// </summary>
        /// <param name="obj">the given file info</param>
        /// <returns></returns>
        private bool FilterForString(object obj)
        {
            FileExtensionEntry file = obj as FileExtensionEntry;
            if (file != null)
            {
                // IsNullOrWhiteSpace also covers null and empty, so an empty or blank search shows
                // every entry.
                if (string.IsNullOrEmpty(SearchString) || string.IsNullOrWhiteSpace(SearchString))
                {
                    return true;
                }
                //if the search string is the placeholder of the text box, hide entries containing special characters
                if (SearchString.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
                {
                    return (!file.Name.ToUpper().Contains("/") &&
                        !file.Name.ToUpper().Contains("&") &&
                        !file.Name.ToUpper().Contains("_") &&
                        !file.Name.ToUpper().Contains("-") &&
                        !file.Name.ToUpper().Contains("=") &&
                        !file.Name.ToUpper().Contains("?"));
                }
                // Case-insensitive substring match done by upper-casing both sides, for example
                // "pd" matches ".PDF".
                return file.Name.ToUpper().Contains(SearchString.ToUpper());
            }
            // Items that are not FileExtensionEntry are always hidden.
            return false;
        }
        /// <summary>
        /// Variable for storing the current first file extension entry, containing the informations about the programs which to open file this type with
        /// </summary>
        private FileExtensionEntry _currentItem;
        /// <summary>
        /// Variable for getting and setting the current first file extension entry
        /// </summary>
        public FileExtensionEntry CurrentItem
        {
            get
            {
                return _currentItem;
            }
            set
            {
                SetProperty(ref _currentItem, value);
                try
                {
                    // The list is copied from the entry's unique programs; a null value or a
                    // failing lookup leaves CurrentAppList null.
                    CurrentAppList = new ObservableCollection<ApplicationEntry>(value.UniqueApplicationEntries);
                }
                catch (Exception)
                {
                    CurrentAppList = null;
                }
            }
        }
        /// <summary>
        /// Variable for storing the boolean indicating if the ViewModel is currently loading the extensions and it's connected programs
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Variable for getting and setting the boolean indicating, if the ViewModel is currently loading the extensions and it's connected programs
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }
        /// <summary>
        /// Variable for storing the boolean indicating if the optimization is currently running
        /// </summary>
        private bool _isCleaning;
        /// <summary>
        /// Variable for getting and setting the boolean indicating, if the optimization is currently running
        /// </summary>
        public bool IsCleaning
        {
            get
            {
                return _isCleaning;
            }
            set
            {
                SetProperty(ref _isCleaning, value);
            }
        }
        /// <summary>
        /// Variable for storing and getting the command to call for deleting an app entry
        /// </summary>
        private RelayCommand _deleteAppEntryCommand;
        public RelayCommand DeleteAppEntryCommand
        {
            get
            {
                return _deleteAppEntryCommand;
            }
            set
            {
                SetProperty(ref _deleteAppEntryCommand, value);
            }
        }
        /// <summary>
        /// method for deleting a single app entry
        /// </summary>
        /// <param name="parameter">the app entry</param>
        private void deleteAppEntry(object parameter)
        {
            if (parameter != null)
            {
                ApplicationEntry tmp = parameter as ApplicationEntry;
                // Removes the program from the displayed list first, then deletes the underlying
                // entry.
                CurrentAppList.Remove(parameter as ApplicationEntry);
                tmp.Delete(false);
            }
        }
        /// <summary>
        /// Variable for storing the command to call, when the cleaning button is pressed
        /// </summary>
        private RelayCommand _optimizeEntriesCommand;
        /// <summary>
        /// Variable for storing and getting the command to call when the cleaning is invoked
        /// </summary>
        public RelayCommand OptimizeEntriesCommand
        {
            get
            {
                return _optimizeEntriesCommand;
            }
            set
            {
                SetProperty(ref _optimizeEntriesCommand, value);
            }
        }
        /// <summary>
        /// method for cleaning the entries
        /// </summary>
        /// <param name="parameter"></param>
        private void OptimizeEntries(object parameter)
        {
            // Set before Clean starts; only the FinishedCleaning callback resets it.
            IsCleaning = true;
            owController.Clean();
        }
        /// <summary>
        /// Variable for storing the command for adding an application to an existing entry
        /// </summary>
        private RelayCommand _addAppCommand;
        /// <summary>
        /// Variable for getting and setting the command for adding an application to an existing entry
        /// </summary>
        public RelayCommand AddAppCommand
        {
            get
            {
                return _addAppCommand;
            }
            set
            {
                SetProperty(ref _addAppCommand, value);
            }
        }
        /// <summary>
        /// method for adding a new app to an existing entry
        /// </summary>
        /// <param name="parameter">command parameter</param>
        private void AddApp(object parameter)
        {
            var file = Environment.SystemDirectory;
            // Runs the Windows "Open with" dialog from shell32 for the selected extension, for
            // example ".pdf".
            var args = file + "\\shell32.dll,OpenAs_RunDLL " + CurrentItem.Name;
            try
            {
                Process process = new Process {
                    StartInfo = 
                    {
                        UseShellExecute = false,
                        FileName = file + "\\rundll32.exe",
                        Arguments = args,
                    }
                };
                process.OutputDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        output.Append("\n[" + (++lineCount) + "]: " + e.Data);
                    }
                };
                process.Start();
                // Blocks the calling thread, which is the UI thread for a command, until the user
                // closes the dialog.
                process.WaitForExit();

                process.Close();
                // Re-read after the dialog so a program the user just added appears.
                CurrentAppList = new ObservableCollection<ApplicationEntry>(CurrentItem.UniqueApplicationEntries);
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("Add App (OpenWithViewModel): " + e.Message);
            }
        }
        private static int lineCount = 0;
        private static StringBuilder output = new StringBuilder();
        /// <summary>
        /// Constructor initializing the view model with the current list of entries.
        /// </summary>
        public OpenWithViewModel()
        {
            IsLoading = true;
            IsCleaning = false;
            // Starts with the placeholder text, so FilterForString applies its special-character
            // rule until the user types.
            SearchString = Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as string;
            // Placeholder item so CurrentItem is never null when CurrentAppList is first bound.
            CurrentItem = new FileExtensionEntry("init");
            owController = new OpenWithListLogic();
            owController.Finished = ExtensionInitializationFinished;
            owController.FinishedCleaning = CleaningFinished;
            // Empty view until ExtensionInitializationFinished swaps in the loaded entries.
            ListCollectionView = CollectionViewSource.GetDefaultView(new List<object>());
            setFilter();
            // Started after the callbacks and the empty view are set, so a load that finishes at
            // once is neither lost nor replaced by the empty view.
            owController.Start();
            DeleteAppEntryCommand = new RelayCommand(deleteAppEntry);
            OptimizeEntriesCommand = new RelayCommand(OptimizeEntries);
            AddAppCommand = new RelayCommand(AddApp);
        }
        /// <summary>
        /// Destructor stopping the controller, if the view model is disposed while loading
        /// </summary>
        ~OpenWithViewModel()
        {
            // Stops the controller only when loading has not finished yet.
            if (IsLoading)
            {
                owController.Stop();
            }
        }
    }
}
