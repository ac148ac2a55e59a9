using System.IO;
using System.Windows.Input;
using AbCommons.Commands;
using Backup.Api;
using Backup.ViewModel;

namespace Backup.Model.Vo
{
    /// <summary>
    /// One row of the backup browser: a file of the backup, a folder, or the navigation row that leads back up.
    /// Open enters the folder or goes back up.
    /// </summary>
    public class BackupEntryVo
    {
        private readonly RestoreModel _model;

        public BackupEntryVo(RestoreModel model)
        {
            _model = model;
            Open = new RelayCommand(() =>
            {
                if (Navigation) _model.Back();
                else if (ApiFile == null) _model.OpenSubFolder(FolderName);
            });
        }

        public string FolderName { get; set; }

        public ApiFile ApiFile { get; set; }

        public bool Navigation { get; set; }

        public ICommand Open { get; private set; }

        public string Name
        {
            get
            {
                if (Navigation) return "..";
                return ApiFile != null ? Path.GetFileName(ApiFile.Name.Replace('\\', Path.DirectorySeparatorChar)) : FolderName;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
