/*
 * Lists stored backups from ReversionManager, newest first, and lets the user restore or delete
 * them. Restoring hands a container to the manager with progress and finish callbacks that update
 * that container. Deleting takes two steps: RemoveReversionItem stores a candidate and shows a
 * confirmation dialog, then ContinueUndoDeletion or CancelUndoDeletion closes it. The mediator
 * carries Eclipse and HideNavigation when the dialog opens, and Sunrise when either path closes
 * it.
 */
namespace FileFusion.ViewModel.ViewModels
{
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;

  using AbCommons.Commands;
  using AbCommons.ViewModels;

  using AbDefault;

  using FileFusion.Model.Mediator;
  using FileFusion.Properties;

  using FusionLogic.Hardlink_Reversion;
  using FusionLogic.Hardlink_Reversion.Models;
  using FusionLogic.Models;

  public class UndoViewModel : BaseViewModel
  {
    private IMediator mediator;

    private ReversionManager reversionManager;

    /// <summary>
    /// Set only between RemoveReversionItem and the confirming or cancelling command; null
    /// otherwise.
    /// </summary>
    private ReversionContainer deletionCandidate;

    public Visibility DialogVisibility
    {
      get
      {
        return this._dialogVisibility;
      }

      set
      {
        this.SetProperty(ref this._dialogVisibility, value, nameof(DialogVisibility));
      }
    }

    public bool IsUndoListValid
    {
      get
      {
        return this._isUndoListValid;
      }

      set
      {
        this.SetProperty(ref this._isUndoListValid, value, nameof(IsUndoListValid));
      }
    }

    public ObservableCollection<ReversionContainer> Backups
    {
      get
      {
        return this._backups;
      }

      set
      {
        this.SetProperty(ref this._backups, value, nameof(Backups));
      }
    }

    public ICommand RemoveCommand { get; set; }

    public ICommand UndoCommand { get; set; }

    public ICommand DeleteUndoCommand { get; set; }

    public ICommand CancelUndoDeletionCommand { get; set; }

    public UndoViewModel()
    {
      this.mediator = Mediator.Instance;

      this.DialogVisibility = Visibility.Collapsed;

      this.reversionManager = new ReversionManager(AbstractApplication.AppInformation, AbstractApplication.Log);
      var backups = new ObservableCollection<ReversionContainer>(this.reversionManager.loadBackups());
      // Sorted by Date, descending, once here. Later removals keep that order.
      this.Backups = new ObservableCollection<ReversionContainer>(backups.OrderByDescending(x => x.Date));

      // IsUndoListValid is true exactly when at least one backup is listed, and it is recomputed
      // after each deletion.
      if (this.Backups.Count > 0)
      {
        this.IsUndoListValid = true;
      }
      else
      {
        this.IsUndoListValid = false;
      }

      this.RemoveCommand = new RelayCommand(this.RemoveReversionItem);
      this.UndoCommand = new RelayCommand(this.UndoChanges);
      this.DeleteUndoCommand = new RelayCommand(this.ContinueUndoDeletion);
      this.CancelUndoDeletionCommand = new RelayCommand(this.CancelUndoDeletion);
    }

    private void CancelUndoDeletion(object obj)
    {
      this.DialogVisibility = Visibility.Collapsed;
      this.mediator.NotifyColleagues(MediatorToken.Sunrise);
      this.deletionCandidate = null;
    }

    public ReversionContainer SelectedContainer { get; set; }

    private bool _isUndoListValid;

    private void UndoChanges(object obj)
    {
      this.SelectedContainer = (ReversionContainer)obj;
      // Handlers are assigned, not added, so each undo replaces the previous ones. Both callbacks
      // act on SelectedContainer, which is the container passed most recently.
      this.reversionManager.ForwardUpdateEvent = new ReversionManager.ReversionForwardProgressEvent(this.ReversionUpdate);
      this.reversionManager.ForwardFinishedEvent = new ReversionManager.ReversionForwardFinishedEvent(this.ReversionFinished);
      this.reversionManager.RestoreBackup((ReversionContainer)obj);
    }

    private void ContinueUndoDeletion(object obj)
    {
      // Removes the candidate from the bound list and from the manager's stored backups.
      this.Backups.Remove(this.deletionCandidate);
      this.reversionManager.RemoveBackup(this.deletionCandidate);
      if (this.Backups.Count > 0)
      {
        this.IsUndoListValid = true;
      }
      else
      {
        this.IsUndoListValid = false;
      }

      this.deletionCandidate = null;
      this.DialogVisibility = Visibility.Collapsed;

      this.mediator.NotifyColleagues(MediatorToken.Sunrise);
    }

    private void ReversionFinished()
    {
      // Marks the container as finished and writes its new state back through UpdateBackup.
      this.SelectedContainer.ReversionProgress = 100;
      this.SelectedContainer.IsUndoing = false;
      this.SelectedContainer.IsRestored = true;
      this.reversionManager.UpdateBackup(this.SelectedContainer);
    }

    private void ReversionUpdate(int progress)
    {
      // Progress is stored as given; ReversionFinished later sets it to 100.
      this.SelectedContainer.ReversionProgress = progress;
    }

    private void RemoveReversionItem(object obj)
    {
      this.deletionCandidate = (ReversionContainer)obj;
      this.mediator.NotifyColleagues(MediatorToken.Eclipse);
      this.DialogVisibility = Visibility.Visible;
      this.mediator.NotifyColleagues(MediatorToken.HideNavigation);
    }

    private ObservableCollection<ReversionContainer> _backups;

    private Visibility _dialogVisibility;
  }
}
