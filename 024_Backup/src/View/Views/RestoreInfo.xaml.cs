/*
 * Code-behind for the step that confirms and starts a restore from the RestoreModel in
 * DataContext. The user picks either overwriting in place or an extra target folder through two
 * checkboxes that behave as a pair. The ready handler asks for confirmation when restoring in
 * place or when any file lies under the Windows folder. It then starts the restore with a
 * one-second StatusHandler and raises Finished carrying a RestoreProgressModel built on that same
 * handler. Destory closes the backup on the model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Backup.Api;
using Backup.ViewModel;
using Backup.ViewModel.events;

namespace Backup.View.Views
{
	/// <summary>
	/// Interaction logic for RestoreInfo.xaml
	/// </summary>
	public partial class RestoreInfo : UserControl
	{
		public RestoreInfo()
		{
			this.InitializeComponent();
		}

    public void Destory()
    {
      var vm = DataContext as RestoreModel;
      // Destory needs a RestoreModel as DataContext and fails loudly instead of silently doing
      // nothing.
      if (vm == null) throw new InvalidOperationException();
      vm.CloseBackup();
    }

    private void BackArrow_Back(object sender, MouseButtonEventArgs e)
    {
      if (NaviBack != null)
      {
        NaviBack(this, null);
      }
    }

    public event EventHandler Finished;
    public event EventHandler NaviBack;

    private void M_ready_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      RestoreModel restoreModel = (RestoreModel)DataContext;
      string windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
      // An empty folder path counts as in place even when the extra folder option is selected, so
      // restoring elsewhere needs a non-empty path.
      bool inPlace = CheckboxOveride.IsSelected || string.IsNullOrEmpty(ExtraFolderPath.Text);

      // The Windows folder test is a case-sensitive prefix match run over all files in parallel.
      if (inPlace ||
          restoreModel.AllFiles.AsParallel().Any(file =>file.Path.StartsWith(windir)))
      {
        var choice = Backup.View.Windows.MsgBox.Show(App.CurrentLanguage.RestoreWarning);
        // A dialog closed without an answer (null) is treated like a refusal.
        if (choice == null || choice.Value == false)
        {
          return; // cancel
        }
      }
      
      var handler = new StatusHandler(TimeSpan.FromSeconds(1));
      var progressModel = new RestoreProgressModel(handler) {RestoreModel = restoreModel};

      // The target folder is null when restoring in place, otherwise the chosen path.
      restoreModel.StartRestorationFromSelectedItems(handler, inPlace ? null : ExtraFolderPath.Text);
      if (Finished != null) Finished(this, new StartRestoreEventArgs(progressModel));
    }

    private void CheckboxHandler(object sender, MouseButtonEventArgs e)
    {
      // Choosing the extra folder always opens the folder dialog and clears the override option.
      // Choosing override clears the path text and deselects the extra folder.
      if (e.Source.Equals(CheckboxExtraFolder))
      {
        if (!CheckboxExtraFolder.IsSelected)
        {
          CheckboxExtraFolder.IsSelected = true;
        }
        CheckboxOveride.IsSelected = false;
        ExtraFolderPath.Text = GetSaveAsFolderLocation();
      }
      else if (e.Source.Equals(CheckboxOveride))
      {
        ExtraFolderPath.Text = null;
        // When override was already selected, this returns before the visibility update below,
        // leaving the path box as it was.
        if (CheckboxOveride.IsSelected)
          return;
        CheckboxOveride.IsSelected = true;
        CheckboxExtraFolder.IsSelected = false;
      }

      ExtraFolderPath.Visibility = CheckboxExtraFolder.IsSelected ? Visibility.Visible : Visibility.Collapsed;
    }

    private string GetSaveAsFolderLocation()
    {
      using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
      {
        var result = dialog.ShowDialog();
        // A cancelled dialog keeps the current path text.
        return result == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : ExtraFolderPath.Text;
      }
    }
	}
}
