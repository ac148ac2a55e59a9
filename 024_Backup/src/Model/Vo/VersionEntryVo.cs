using System.Windows.Forms;
using System.Windows.Input;
using AbCommons.Commands;
using Backup.Api;
using Backup.View.Windows;
using Backup.ViewModel;

namespace Backup.Model.Vo
{
    /// <summary>
    /// One backup part (version) of the backup being browsed. Selecting it lists the files of that version;
    /// Restore puts the whole version back in place, RestoreUnder into a chosen folder.
    /// </summary>
    public class VersionEntryVo
    {
        private readonly RestoreModel _model;
        private readonly string _file;
        private bool _isSelected;

        public VersionEntryVo(RestoreModel model, BackupPart part, string file)
        {
            _model = model;
            _file = file;
            Part = part;
            Restore = new RelayCommand(() =>
            {
                if (MsgBox.Show(App.CurrentLanguage.RestoreWarning) == true) RestorePart(null);
            });
            RestoreUnder = new RelayCommand(() =>
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == DialogResult.OK) RestorePart(dialog.SelectedPath);
                }
            });
        }

        public BackupPart Part { get; private set; }

        public ICommand Restore { get; private set; }

        public ICommand RestoreUnder { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                if (value) _model.LoadBackupPart(Part);
            }
        }

        private void RestorePart(string folder)
        {
            using (var restorer = new Restorer(_file))
            {
                new RestoreViewer(restorer, Part, folder).ShowDialog();
            }
        }
    }
}
