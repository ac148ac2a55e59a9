/*
 * Keeps an observable list of BaseItemViewModel wrappers in step with the BaseItemManager's item
 * collection, and exposes how many wrappers have ProgramView set to UpdatesAvailable. The
 * constructor builds the list at once if the manager is already initialized; otherwise it waits
 * for the static BaseItemsInitialized event. After that, collection changes add, remove or clear
 * wrappers. Each wrapper's ProgramView change raises a change notice for the count.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AbCommons.ViewModels;
using VelroRix.Model;
using VelroRix.Model.Items;

namespace VelroRix.ViewModel.ViewModels
{
    public class SoftwareViewModel : BaseViewModel
    {
        /// <summary>
        /// Contains the agent base view model.
        /// </summary>
        private readonly AgentBaseViewModel _agentBaseViewModel;

        /// <summary>
        /// Gives the view models for the base items.
        /// </summary>
        public ObservableCollection<BaseItemViewModel> BaseItemViewModels { get; set; }

        /// <summary>
        /// Recomputed on every read by scanning all wrappers, e.g. three wrappers with two in
        /// UpdatesAvailable give 2. Bindings learn of changes only through the notices raised by
        /// the two handlers below.
        /// </summary>
        public int UpdatesAvailableCount => BaseItemViewModels.Count(vm => vm.ProgramView == ProgramView.UpdatesAvailable);

        /// <summary>
        /// Contains the selected product.
        /// </summary>
        private object _selectedBaseItemViewModel;

        /// <summary>
        /// Contains the selected product tab.
        /// </summary>
        public object SelectedBaseItemViewModel
        {
            get => _selectedBaseItemViewModel;
            // MainWindowViewModel's close-popup command sets this to null. A change notice is
            // raised on every assignment, even when the value is the same.
            set
            {
                _selectedBaseItemViewModel = value;
                InvokePropertyChanged(nameof(SelectedBaseItemViewModel));
            }
        }

        public SoftwareViewModel(AgentBaseViewModel agentBaseViewModel)
        {
            _agentBaseViewModel = agentBaseViewModel;
            BaseItemViewModels = new ObservableCollection<BaseItemViewModel>();
            // With the manager not yet initialized, the handler takes the manager from the event
            // sender rather than from App.BaseItemManager.
            if (BaseItemManager.Initialized)
            {
                InitBaseItemViewModels(App.BaseItemManager);
            }
            else
            {
                BaseItemManager.BaseItemsInitialized += (sender, args) =>
                {
                    var bim = sender as BaseItemManager;
                    InitBaseItemViewModels(bim);
                };
            }
        }

        private void InitBaseItemViewModels(BaseItemManager bim)
        {
            // Wrappers for existing items are created before subscribing to CollectionChanged.
            foreach (var baseItem in bim.BaseItems)
            {
                BaseItemViewModels.Add(new BaseItemViewModel(baseItem));
            }
            bim.BaseItems.CollectionChanged += BaseItemsOnCollectionChanged;
            // View models present at this point get the ProgramView handler here; items added
            // later get it in the collection handler.
            foreach (var baseItemViewModel in BaseItemViewModels)
            {
                baseItemViewModel.PropertyChanged += BaseItemViewModelOnPropertyChanged;
            }
        }

        private void BaseItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each new item's wrapper gets the ProgramView handler before it is inserted, so
                // its later changes also refresh the count.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (BaseItem item in e.NewItems)
                            {
                                var baseItemViewModel = new BaseItemViewModel(item);
                                baseItemViewModel.PropertyChanged += BaseItemViewModelOnPropertyChanged;
                                BaseItemViewModels.Add(baseItemViewModel);
                            }
                        }
                    }break;
                // Wrappers are matched by AppId, not by reference, with each removed item cast to
                // Program. Only the first match is removed, and an AppId with no wrapper is
                // skipped.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                        {
                            foreach (Program item in e.OldItems)
                            {
                                var itemToRemove = BaseItemViewModels.FirstOrDefault(x => x.AppId == item.AppId);
                                if (itemToRemove != null)
                                {
                                    BaseItemViewModels.Remove(itemToRemove);
                                }
                            }
                        }
                    }
                    break;
                // Reset empties the whole wrapper list, whatever the manager's collection holds
                // afterwards.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        BaseItemViewModels.Clear();
                    }break;
                // Move and Replace actions reach this branch and throw
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            InvokePropertyChanged(nameof(UpdatesAvailableCount));
        }

        private void BaseItemViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other wrapper property are ignored, since only ProgramView affects
            // the count.
            if(e.PropertyName == nameof(BaseItemViewModel.ProgramView))
            {
                InvokePropertyChanged(nameof(UpdatesAvailableCount));
            }
        }
    }
}
