using AbCommons.Commands;
using System;
using AbCommons.ViewModels;
using AbDefault;
using VelneRa.Base;
using VelneRa.Enums;
using VelneRa.Models;
using Microsoft.Win32;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// View model for creating a new autostart entry from a program the user picks.
    /// </summary>
    public class AutorunCreationViewModel : BaseViewModel
    {
        private string _autostartName;
        /// <summary>
        /// Gets or sets the name of the autostart.
        /// </summary>
        /// <value>
        /// The name of the autostart.
        /// </value>
        public string AutostartName { get => _autostartName; set => SetProperty(ref _autostartName, value); }

        private ImageSource _fileIcon;
        /// <summary>
        /// Gets or sets the icon of the autostart selected in the file explorer.
        /// </summary>
        /// <value>
        /// The file icon of the autostart selected in the file explorer.
        /// </value>
        public ImageSource FileIcon { get => _fileIcon; set => SetProperty(ref _fileIcon, value); }

        private string _filePath;
        /// <summary>
        /// Gets or sets the file path of the autostart.
        /// </summary>
        /// <value>
        /// The file path of the autostart.
        /// </value>
        public string FilePath { get => _filePath; set => SetProperty(ref _filePath, value); }

        private RelayCommand _selectFileCommand;
        /// <summary>
        /// Returns the command to select a file in the method (explorer).
        /// </summary>
        /// <value>
        /// The select file command.
        /// </value>
        public RelayCommand SelectFileCommand { get => _selectFileCommand; set => SetProperty(ref _selectFileCommand, value); }
        /// <summary>
        /// Returns the command to unselect a file in the method (explorer)
        /// </summary>
        /// <value>
        /// The unselect file command.
        /// </value>
        private RelayCommand _unselectFileCommand;
        public RelayCommand UnselectFileCommand { get => _unselectFileCommand; set => SetProperty(ref _unselectFileCommand, value); }
        /// <summary>
        /// Returns the command to create a new autostart entry.
        /// </summary>
        /// <value>
        /// The create entry command.
        /// </value>
        private RelayCommand _createEntryCommand;
        public RelayCommand CreateEntryCommand { get => _createEntryCommand; set => SetProperty(ref _createEntryCommand, value); }
        /// <summary>
        /// Selects the file in the file explorer to set the file path and the autostart name.
        /// </summary>
        /// <param name="param">The parameter passed by the command (not used here).</param>
        private void SelectFile(object param)
        {
            var op = new OpenFileDialog();
            op.Multiselect = false;
            if (op.ShowDialog() == true)
            {
                FilePath = op.FileName;
                // Removes a leading quote when the path is wrapped in quotes.
                if (FilePath.StartsWith("\"") && FilePath.EndsWith("\""))
                {
                    FilePath = FilePath.Substring(1, FilePath.Length - 1);
                }
                // The name is overwritten only when it is blank or still the default text, so a
                // name the user typed is kept.
                if (string.IsNullOrWhiteSpace(AutostartName) || AutostartName.Equals(Application.Current.FindResource("PCFresh.AutostartView.Creation.DefaultNameEntry") as string))
                {
                    AutostartName = op.SafeFileName;
                }
                // Throws when the path does not point to an existing file; the exception is not
                // caught here.
                Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(FilePath);
                FileIcon = Imaging.CreateBitmapSourceFromHIcon(
                           icon.Handle,
                           new Int32Rect(0, 0, icon.Width, icon.Height),
                           BitmapSizeOptions.FromEmptyOptions());
            }
        }
        /// <summary>
        /// Unselects the file in the file explorer.
        /// </summary>
        /// <param name="param">The parameter passed by the command (not used here).</param>
        private void UnselectFile(object param)
        {
            // The name is kept, so after choosing another file it is replaced only if it is blank
            // or still the default text.
            FilePath = "";
            FileIcon = null;
        }
        /// <summary>
        /// Creates the autostart entry with the given informations in the text boxes.
        /// </summary>
        /// <param name="param">The parameter passed by the command (not used here).</param>
        private void createAutostart(object param)
        {
            // Created as a Task Scheduler entry for StartUser.AllUsers, with "PCFresh" passed as the
            // third argument, using the current name and path without checking them.
            AutostartEntryBase autostarter = new TaskSchedulerEntry(StartUser.AllUsers, AutostartName, "PCFresh", true, FilePath, null, null, false);
            autostarter.Create();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AutorunCreationViewModel"/> class.
        /// </summary>
        public AutorunCreationViewModel()
        {
            // The default name doubles as the marker that SelectFile may replace the name with the
            // file name.
            AutostartName = Application.Current.FindResource("PCFresh.AutostartView.Creation.DefaultNameEntry") as string;
            SelectFileCommand = new RelayCommand(SelectFile);
            UnselectFileCommand = new RelayCommand(UnselectFile);
            CreateEntryCommand = new RelayCommand(createAutostart);
        }
    }
}
