using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Backup.Model.Vo;
using Backup.View.Controls;
using Backup.View.Windows;
using Backup.ViewModel;
using GuiUtils;
using Microsoft.Win32;

namespace Backup.View.Views
{
    /// <summary>
    /// The start page: a tile per backup plan (run, cancel, details, restore, delete), a new plan through the
    /// wizard, and opening an existing archive to restore from it.
    /// </summary>
    public class Overview : UserControl
    {
        private readonly FormSwitcher _formSwitcher;
        private readonly StackPanel _jobs = new StackPanel();
        private readonly Dictionary<BackupJob, JobView> _views = new Dictionary<BackupJob, JobView>();

        public Overview(FormSwitcher formSwitcher)
        {
            _formSwitcher = formSwitcher;
            Language language = App.CurrentLanguage;

            var newBackup = new EffectButton { Text = language.Overview_NewBackupTitle, ToolTip = language.Overview_NewBackupInfo };
            newBackup.MouseDown += (sender, e) => NewBackup();
            var openBackup = new EffectButton { Text = language.Overview_OpenBackupTitle, ToolTip = language.Overview_OpenBackupInfo };
            openBackup.MouseDown += (sender, e) => OpenBackup();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(openBackup);
            buttons.Children.Add(newBackup);

            var panel = new DockPanel { Margin = new Thickness(20) };
            var header = new TextBlock { Text = language.Overview_Backups, FontSize = 18, Margin = new Thickness(0, 0, 0, 12) };
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(header);
            panel.Children.Add(buttons);
            panel.Children.Add(new ScrollViewer { Content = _jobs, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;

            App.Jobs.CollectionChanged += (sender, e) => Dispatcher.Invoke(new Action(ShowJobs));
            ShowJobs();
        }

        private void ShowJobs()
        {
            _jobs.Children.Clear();
            foreach (BackupJob job in App.Jobs)
            {
                JobView view;
                if (!_views.TryGetValue(job, out view))
                {
                    view = new JobView(job) { Height = 110, Margin = new Thickness(0, 0, 0, 8) };
                    view.Details += (sender, e) => ShowDetails(job);
                    view.Restorer += (sender, e) => RestoreJob(job, (JobView)sender);
                    _views[job] = view;
                }
                _jobs.Children.Add(view);
            }
        }

        private void NewBackup()
        {
            var wizard = new BackupWizard(_formSwitcher);
            wizard.Ready += (sender, canceled) =>
            {
                _formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);
                if (canceled) return;
                App.Jobs.Add(wizard.Job);
                App.SaveJobs();
                wizard.Job.Start(false);
            };
            wizard.Start();
        }

        private void ShowDetails(BackupJob job)
        {
            var detail = new Detail(job, _formSwitcher);
            detail.NaviBack += (sender, e) => _formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);
            _formSwitcher.ShowForm(detail);
        }

        private void RestoreJob(BackupJob job, JobView view)
        {
            string path;
            try
            {
                path = job.GetPath();
            }
            catch (DirectoryNotFoundException e)
            {
                MsgBox.Show(e.Message, 0, 0);
                return;
            }
            OpenRestore(path, job.Name, view);
        }

        private void OpenBackup()
        {
            var dialog = new OpenFileDialog { Filter = "Obrotia Backup (*.abbackup)|*.abbackup|*.*|*.*" };
            if (dialog.ShowDialog() == true) OpenRestore(dialog.FileName, null, null);
        }

        /// <summary>
        /// Browses the archive: its versions (the newest is listed first), the files of the selected version, and a
        /// restore of a selection, whose progress the job's tile shows.
        /// </summary>
        private void OpenRestore(string path, string jobName, JobView view)
        {
            bool failed = false;
            EventHandler forceClose = (sender, e) => failed = true;
            RestoreModel.ForceClose += forceClose;
            var model = new RestoreModel(path, jobName);
            RestoreModel.ForceClose -= forceClose;
            if (failed) return;

            foreach (var part in model.Parts.Reverse())
            {
                model.Versions.Add(new VersionEntryVo(model, part, path));
            }
            var info = new RestoreInfo { DataContext = model };
            var browser = new RestoreBrowser(_formSwitcher, info) { DataContext = model };
            browser.NaviBack += (sender, e) =>
            {
                model.CloseBackup();
                _formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);
            };
            info.Finished += (sender, e) =>
            {
                if (view != null) view.StartRestoreHandler(sender, e);
                _formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);
            };
            _formSwitcher.ShowForm(browser);
            if (model.Versions.Count > 0) model.Versions.First().IsSelected = true;
        }
    }
}
