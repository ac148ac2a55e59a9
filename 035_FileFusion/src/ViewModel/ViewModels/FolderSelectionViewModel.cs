/*
 * Lets the user pick folders to scan. It keeps a list of folders seeded from the saved favourites
 * and adds more through a folder browser dialog. Once at least one folder is ticked, it hands the
 * ticked paths on either to a scan or to expert settings. Both hand-offs build a
 * FusionConfiguration from the selected paths and go through the shared mediator singleton: they
 * first hide navigation, then ask for a view change that MainViewModel turns into its ViewChanged
 * event. NewPath serves both as the path text and as a status line, holding either a chosen path
 * or a localized message.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AbCommons.ViewModels;
using FileFusion.Model;
using FileFusion.Model.Mediator;
using FileFusion.Helper;
using AbCommons.Commands;
using AbDefault;
using Ookii.Dialogs.Wpf;
using AbLog.Interfaces;
using System.Windows;
using System.Windows.Threading;
using FusionLogic.File_Comparison;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Models;
using Window = System.Windows.Window;

namespace FileFusion.ViewModel.ViewModels
{
    public class FolderSelectionViewModel : BaseViewModel
    {
        private IMediator mediator;
        /// <summary>
        /// Reads and writes the favourites list; it is loaded once in the constructor and saved
        /// again only when a scan starts.
        /// </summary>
        private FavouriteHelper favHelper;

        #region Properties and Commands
        private ObservableCollection<FusionFolder> _directories;
        private string _newPath;
        private FusionFolder _selectedFolder;
        public string NewPath 
        { 
            get { return _newPath; }
            set { SetProperty(ref _newPath, value); }
        }
        public FusionFolder SelectedFolder 
        { 
            get { return _selectedFolder; }
            set
            {
                SetProperty(ref _selectedFolder, value);
                // Mirrors the chosen folder's full path into NewPath; value.Info is read directly,
                // so the setter must be given a folder, not null.
                NewPath = value.Info.FullName;
            }
        }
        public ObservableCollection<FusionFolder> Directories 
        { 
            get { return _directories; }
            set { SetProperty(ref _directories, value); }
        }

        public ICommand AddFolderCommand { get; set; }
        public ICommand ScanCommand { get; set; }
        public ICommand GotoExpertSettingsCommand { get; set; }
        public ICommand RefreshPathCommand { get; set; }
        #endregion

        #region Constructor
        public FolderSelectionViewModel()
        {
            this.favHelper = new FavouriteHelper();

            // The order of this list is the order in which selected paths later end up in a
            // configuration's sources.
            this.Directories = new ObservableCollection<FusionFolder>(favHelper.LoadFavourites());

            this.AddFolderCommand = new RelayCommand(AddFolder);
            // Scan and expert settings are gated by the same rule: each gets a check that is true
            // as soon as any entry in Directories is selected.
            this.ScanCommand = new RelayCommand(ScanFolders, ConditionToContinue);
            this.GotoExpertSettingsCommand = new RelayCommand(GotoExpertSettings, ConditionToContinueExperts);
            this.RefreshPathCommand = new RelayCommand(RefreshPath);

            // Mediator.Instance is shared with MainViewModel and the other view models, so tokens
            // sent here reach the handlers they registered.
            this.mediator = Mediator.Instance;
        }
        #endregion

        #region Methods

        private void RefreshPath(object obj)
        {
            // The command parameter must be a FusionFolder; any other type makes the cast throw
            // InvalidCastException.
            FusionFolder info = (FusionFolder)obj;
            NewPath = info.Info.FullName;
        }

        private bool ConditionToContinue(object obj)
        {
            // Stops at the first selected entry; an empty list yields false.
            foreach (var dir in this.Directories)
            {
                if (dir.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ConditionToContinueExperts(object obj)
        {
            foreach (var dir in this.Directories)
            {
                if (dir.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }

        private void GotoExpertSettings(object obj)
        {
            // Selected paths are collected in list order, e.g. ticked C:\A and D:\B give the
            // sources {C:\A, D:\B}.
            List<string> selectedItems = new List<string>();
            foreach (var dir in this.Directories)
            {
                if (dir.IsSelected)
                {
                    selectedItems.Add(dir.Info.FullName);

                }
            }
            // Uses the same configuration arguments as ScanFolders; only the routing differs, and
            // favourites are not saved on this path.
            FusionConfiguration con = new FusionConfiguration(ScanLocation.SelectedFolders, selectedItems.ToArray(),
                ReversionType.Hardlink, ComparisonAlgorithm.CryptographicHash, false, 4096, false, true, false);
            
            // Navigation is hidden before the view switch; MainViewModel raises ViewChanged for
            // expert settings only when the payload's exact type is FusionConfiguration.
            mediator.NotifyColleagues(MediatorToken.HideNavigation);
            mediator.NotifyColleagues(MediatorToken.ChangeViewToExpertSettings, con);
        }

        private void ScanFolders(object obj)
        {
            List<string> selectedItems = new List<string>();
            foreach (var dir in this.Directories)
            {
                if (dir.IsSelected)
                {
                    selectedItems.Add(dir.Info.FullName);

                }
            }
            FusionConfiguration config = new FusionConfiguration(ScanLocation.SelectedFolders, selectedItems.ToArray(),
                ReversionType.Hardlink, ComparisonAlgorithm.CryptographicHash, false, 4096, false, true, false);
            // The whole list, unselected entries included, is stored as favourites, so folders
            // added in AddFolder persist once a scan starts.
            favHelper.UpdateFavourites(Directories.ToList());

            // Check if Version Restriction is expired and try to remove it
            VersionRestrictionHelper restrictionHelper = new VersionRestrictionHelper();
            VersionRestriction restriction = restrictionHelper.getVersionRestriction();
            // Null means no restriction is stored; only an expired one is removed, and removal
            // happens before the scan view is requested.
            if (restriction != null && restriction.IsExpired)
            {
                AbstractApplication.Log.Info("Remove Version Restriction, because it was updated to a full version");
                restrictionHelper.RemoveVersionRestriction();
            }

            AbstractApplication.Log.Info("Start Folder Optimisation");

            var folder = "";
            // Joins the sources with ", " for the log, skipping the separator after the last
            // index: three paths A, B, C give "A, B, C".
            for (var i = 0; i < config.Sources.Length; i++)
            {
                if (i != config.Sources.Length - 1)
                {
                    folder += config.Sources[i] + ", ";
                }
                else
                {
                    folder += config.Sources[i];
                }
            }

            AbstractApplication.Log.Info("Selected Sources: " + folder);
            this.mediator.NotifyColleagues(MediatorToken.HideNavigation);
            // MainViewModel maps ChangeToScanView to the deduplication view and passes config
            // along with it.
            this.mediator.NotifyColleagues(MediatorToken.ChangeToScanView, config);
        }

        private void AddFolder(object obj)
        {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // Only the first character of the selected path is used as the drive name,
                    // e.g. D:\Photos becomes drive D; if that character is not a drive letter,
                    // DriveInfo throws ArgumentException, which is handled below.
                    DriveInfo info = new DriveInfo(dialog.SelectedPath.Substring(0, 1));
                    // Network and CD-ROM drives are refused: nothing is added, and NewPath ends up
                    // holding the drive-type message from the switch.
                    if (info.DriveType == DriveType.Network || info.DriveType == DriveType.CDRom)
                    {
                        this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.FolderSelection.FolderActivated");
                        switch (info.DriveType)
                        {
                            case DriveType.Network:
                                this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.FolderSelection.DriveType.Network");
                                break;
                            case DriveType.CDRom:
                                this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.FolderSelection.DriveType.CDROM");
                                break;
                        }
                        AbstractApplication.Log.Error("Failed to add a Folder from DriveType: " + info.DriveType);
                    }
                    else
                    {
                        // Matching uses string.Equals on the full path, which is ordinal and
                        // case-sensitive, so the same folder with different casing counts as a new
                        // one.
                        var folderInfo = this.Directories.Where(x => x.Info.FullName.Equals(dialog.SelectedPath));
                        // Check if folder is in favourites already
                        if (folderInfo.Count() == 1)
                        {
                            // Check if the folder is already in selecteditems
                            if (!folderInfo.First().IsSelected)
                            {
                                // Exactly one existing match is re-selected in place rather than
                                // added again; the value logged is the localized message, not the
                                // path.
                                folderInfo.First().IsSelected = true;
                                this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.FolderSelection.FolderActivated");
                                AbstractApplication.Log.Info("Add Folder: " + NewPath);
                            }
                            else
                            {
                                this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.FolderSelection.FolderAlreadySelected");
                                AbstractApplication.Log.Info("Tried to add an already selected Folder: " + NewPath);
                            }
                        }
                        else
                        {
                            // No match, or more than one, inserts a new selected entry at the top;
                            // NewPath is set first because the DirectoryInfo is built from it.
                            this.NewPath = dialog.SelectedPath;
                            Directories.Insert(0, new FusionFolder { Info = new DirectoryInfo(NewPath), IsSelected = true });
                            AbstractApplication.Log.Info("Add Folder: " + NewPath);
                        }
                    }
                }
                catch (UnauthorizedAccessException uae)
                {
                    // An exception from building DriveInfo or DirectoryInfo is logged and NewPath
                    // shows the generic error text, leaving Directories unchanged.
                    AbstractApplication.Log.Error(uae.Message);
                    this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.Error");
                }
                catch (PathTooLongException ptl)
                {
                    AbstractApplication.Log.Error(ptl.Message);
                    this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.Error");
                }
                catch (ArgumentException ae)
                {
                    AbstractApplication.Log.Error(ae.Message);
                    this.NewPath = (string)System.Windows.Application.Current.FindResource("FileFusion.Error");
                }
                // Runs for every confirmed dialog, whether the folder was added, refused or
                // failed; a cancelled dialog sends nothing.
                this.mediator.NotifyColleagues(MediatorToken.HideNavigation);
            }
        }

        #endregion
    }
}
