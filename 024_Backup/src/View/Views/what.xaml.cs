/*
 * Collects what a new backup should include and turns it into one job entry per disk. The user
 * switches between four content slides with BigButtons, and on Loaded all four slides are given
 * this control's BackupPlanModel as DataContext. If Set supplied an earlier job's disks and files
 * before loading, SetPreselected pushes them into the slides and the model. The done button turns
 * the model's disks into entries with root, folder, file-type and mail-profile directories, then
 * raises Ready with that list and absolute file paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Backup.View.Controls;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using Backup.ViewModel;
using DeviceNotificationService;

namespace Backup.View.Views
{
    public partial class CreateBackup : UserControl
    {
        public delegate void CreateBackupEventHandler(object sender, List<BackupJob.Disk> disks, List<string> files);

        public CreateBackup()
        {
            InitializeComponent();

            // Initialize complete as default
            SlideInTabViewContainer.SetCurrentSlide(CompleteContent);
            // The Complete button starts selected to match the initial slide.
            _selectedButton = Complete; // Complete template
            _selectedButton.IsSelected = true;
        }

        private BigButton _selectedButton;
        private List<BackupJob.Disk> _preselectedDisks;
        private List<String> _preselectedFiles;

        public event EventHandler NaviBack;
        public event CreateBackupEventHandler Ready;


        private void BackArrow_Back(object sender, MouseButtonEventArgs e)
        {
            if (NaviBack != null) NaviBack(this, null);
        }

        /// <summary>
        /// Only stores the lists. They are applied in OnLoadedHandler, and only when both are
        /// non-null, so this must be called before the control loads.
        /// </summary>
        public void Set(List<BackupJob.Disk> disks, List<string> files)
        {
            _preselectedDisks = disks;
            _preselectedFiles = files;
        }

        private void SetPreselected(List<BackupJob.Disk> disks, List<string> files)
        {
            // Stays false until the first NTFS disk is seen. Non-NTFS disks before it skip the
            // file-type selection; every disk after it goes through that selection.
            bool foundNTFS = false;

            var model = DataContext as BackupPlanModel;
            if (model == null)
                throw new InvalidOperationException("DataContext is not a BackupPlanModel");



            List<string> localDirs = new List<string>();
            List<LogicalDisk> foundDisks = new List<LogicalDisk>();
            foreach (BackupJob.Disk disk in disks)
            {                
                // Add custom dirs
                foreach (string dir in disk.Dirs)
                {
                    // A directory equal to the disk name plus one trailing character, such as
                    // 'C:\' for disk 'C:', counts as the whole disk. Any other directory is
                    // treated as a custom folder.
                    if (dir.Substring(0, dir.Length - 1) == disk.Device.Name)
                    {
                        foundDisks.Add(disk.Device);
                    }
                    else
                    {
                        localDirs.Add(dir);
                    }
                }

                if (!foundNTFS && !disk.Device.IsNtfs()) continue;

                foundNTFS = true;
                List<FileType> stdTypes = new List<FileType>
                {
                    FileType.GetGraphics(),
                    FileType.GetMusic(),
                    FileType.GetVideos()
                };

                // Only the standard multimedia types found in this disk's file types are selected;
                // office and individual types are filtered the same way below.
                MultimediaContent.SetSelection(
                    stdTypes.Where(
                        (fileType) => FileType.IsFileType(disk.FileTypes, fileType)).ToList
                        ());

                List<FileType> officeTypes = new List<FileType>
                {
                    FileType.GetExcel(),
                    FileType.GetMail(),
                    FileType.GetPowerpoint(),
                    FileType.GetWord()
                };

                OfficeContent.SetSelection(
                    officeTypes.Where(
                        (filetype) => FileType.IsFileType(disk.FileTypes, filetype)).ToList()
                        );

                IndividualContent.SetIndividualFileTypesSelection(
                    (from individualType in model.IndividualFileTypes
                     let isFound = FileType.IsFileType(disk.FileTypes, individualType)
                     where isFound
                     select individualType).ToList()
                    );
            }
            // Whole-disk selections are applied once, after all disks have been scanned.
            CompleteContent.SetSelection(foundDisks);

            foreach (var file in files)
            {
                // Files and folders go both into the model's lists and into the individual view's
                // selection.
                model.CustomFiles.Add(file);
            }
            IndividualContent.SetCustomFilesListSelection(files);

            foreach (var dir in localDirs)
            {
                model.CustomFolder.Add(dir);
            }
            IndividualContent.SetCustomFolderListSelection(localDirs);
        }

        private void m_doneButton_Click(object sender, MouseButtonEventArgs e)
        {
            var model = (BackupPlanModel)DataContext;
            var jobs = new List<BackupJob.Disk>();
            // The model's selected file types are flattened into one list of identifier strings.
            var types = model.SelectedFileTypes.SelectMany((arg) => arg.Identifiers).ToList();
            // FileInfo.FullName turns each custom file into an absolute path.
            var files = model.CustomFiles.Select((file) => new FileInfo(file).FullName).ToList();

            // Combine files with other info
            foreach (var disk in model.Disks)
            {
                // An entry is built for every disk in the model, even one with nothing selected,
                // so Ready's list has one entry per model disk.
                var job = new BackupJob.Disk(disk);
               
                // Add partition root
                if (model.SelectedDisks.Contains(disk))
                {
                    // The root is stored as the disk name plus a backslash, for example 'C:\', the
                    // shape SetPreselected treats as a whole-disk entry.
                    job.Dirs.Add(disk.Name + @"\");
                }

                // Add custom dirs
                foreach (var dir in model.SelectedCustomFolder)
                {
                    // Is dir on disk?
                    if (dir.Substring(0, dir.IndexOf(":", StringComparison.Ordinal) + 1).Equals(disk.Name))
                    {
                        // Yes!
                        var fullPath = new DirectoryInfo(dir).FullName;
                        // A folder belongs to this disk when its text up to the first colon equals
                        // the disk name ('D:' for 'D:\Photos'). It is stored as an absolute path
                        // ending in a separator, 'D:\Photos\'.
                        if(!fullPath.EndsWith("" + Path.DirectorySeparatorChar))
                            fullPath += Path.DirectorySeparatorChar;
                        job.Dirs.Add(fullPath);
                    }
                }

                // Add filetypes only to ntfs partitions
                if ((disk.IsNtfs() || types.Count <= 0))
                {
                    // With no types selected the added range is empty, so only NTFS disks ever
                    // receive file types.
                    job.FileTypes.AddRange(types);
                }


                // Has documents been selected?
                if (types.Contains(".pst"))
                {
                    // Add thunderbird profile (It might not be in the applicationdata folder)
                     
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // Builds the roaming application-data folder plus 'Thunderbird\Profiles\'. It
                    // is added only to the disk whose device ID begins that path, and only if the
                    // folder exists.
                    if (folder.Last() != '\\') folder += "\\";
                    folder += "Thunderbird\\Profiles\\";

                   

                    if (folder.StartsWith(disk.DeviceID) &&  Directory.Exists(folder))
                    {
                        job.Dirs.Add(folder);
                    } 
                }
                
                jobs.Add(job);
            }

            if (Ready != null) Ready(this, jobs, files);
        }

        private void Navigation_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var el = e.Source as BigButton;
            // Clicks whose source is not a BigButton are ignored, and so are clicks on the current
            // button.
            if (el == null) return;

            // Click on selected element? See you later
            if (el.IsSelected) return;

            if (_selectedButton != null)
            {
                _selectedButton.IsSelected = false;
            }
            _selectedButton = el;
            _selectedButton.IsSelected = true;

            // Switch slide
            SlideInTabViewContainer.ShowContent(GetElementByName(el.Name));
        }

        /// <summary>
        /// Maps a navigation button's Name to its slide. An unknown name throws, so the markup's
        /// button names must match these four.
        /// </summary>
        private UIElement GetElementByName(string name)
        {
            if (name == "Complete")
            {
                return CompleteContent;
            }
            if (name == "Multimedia")
            {
                return MultimediaContent;
            }
            if (name == "Office")
            {
                return OfficeContent;
            }
            if (name == "Individual")
            {
                return IndividualContent;
            }
            throw new Exception(name + "not recognized!");
        }

        private void OnLoadedHandler(object sender, RoutedEventArgs e)
        {

            // Every slide gets the same model, so a selection made on any slide lands in one
            // BackupPlanModel.
            CompleteContent.DataContext = DataContext;
            MultimediaContent.DataContext = DataContext;
            OfficeContent.DataContext = DataContext;
            IndividualContent.DataContext = DataContext;



            var model = (BackupPlanModel)DataContext;
            if (model == null)
                throw new InvalidOperationException("DataContext is not a BackupPlanModel");

            // Every change to the selected file types re-evaluates the warning below.
            model.SelectedFileTypes.CollectionChanged += FileTypeSelectionChangedHandler;

            if (_preselectedDisks != null && _preselectedFiles != null)
            {
                SetPreselected(_preselectedDisks, _preselectedFiles);
            }
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the warning's layout space, so showing it does not shift
        /// the page.
        /// </summary>
        private void FileTypeSelectionChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            var model = (BackupPlanModel)DataContext;
            if (model == null)
                throw new InvalidOperationException("DataContext is not a BackupPlanModel");

            // Show the warning only if there is at least one non-CD volume
            // that is not NTFS and at least one document format has been selected.

            TextBlockWarning.Visibility =
                (model.AreAllLocalPartitionsNtfs || 
                (model.SelectedFileTypes.Count == 0)) ?
                Visibility.Hidden : 
                Visibility.Visible;
       }
    }
}
