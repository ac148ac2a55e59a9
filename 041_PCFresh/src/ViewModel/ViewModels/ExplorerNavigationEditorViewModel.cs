/*
 * Edits the Explorer sidebar. Entries holds the current sidebar entries of three categories, and
 * PickCollection holds the candidates that can be added; each is exposed through a view grouped by
 * Category and sorted by Name. AddEntry and RemoveEntry go through NavigationEditorController
 * first and then move the item between the two collections. The candidate view's filter hides any
 * candidate that matches a current entry, so it reads Entries each time it runs.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using ExplorerNavigationEditor;
using ExplorerNavigationEditor.Model;
using ExplorerNavigationEditor.Model.Enums;
using ExplorerNavigationEditor.Model.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace PCFresh.ViewModel.ViewModels
{
    public class ExplorerNavigationEditorViewModel : BaseViewModel
    {
        public ICommand AddEntryCommand { get; set; }
        public ICommand RemoveEntryCommand { get; set; }

        private ExplorerNavigationEditor.NavigationEditorController controller;

        private ICollectionView _candidateCollectionView;

        private ICollectionView _entryCollectionView;

        private ObservableCollection<IExplorerEntry> _entries;

        private ObservableCollection<IExplorerCandidate> _pickCollection;

        public ICollectionView CandidateCollectionView
        {
            get { return _candidateCollectionView; }
            set { SetProperty(ref _candidateCollectionView, value); }
        }

        public ICollectionView EntryCollectionView
        {
            get { return _entryCollectionView; }
            set { SetProperty(ref _entryCollectionView, value); }
        }

        public ObservableCollection<IExplorerEntry> Entries
        {
            get { return _entries; }
            set { SetProperty(ref _entries, value); }
        }
        public ObservableCollection<IExplorerCandidate> PickCollection
        {
            get { return _pickCollection; }
            set { SetProperty(ref _pickCollection, value); }
        }

        /// <summary>
        /// For current entries, a null list for a category is skipped. Candidate lists are added
        /// without a null check, so GetSideBarCandidates must return a list for each category or
        /// AddRange throws.
        /// </summary>
        public ExplorerNavigationEditorViewModel()
        {
            this.controller = new NavigationEditorController(AbDefault.AbstractApplication.Log);
            AddEntryCommand = new RelayCommand(AddEntry);
            RemoveEntryCommand = new RelayCommand(RemoveEntry);
            List<IExplorerEntry> entries = new List<IExplorerEntry>();
            List<IExplorerEntry> cur = controller.GetCurrentSidebarEntries(ExplorerCategory.Favourites);
            if (cur != null)
            {

                entries.AddRange(cur);
            }
            List<IExplorerEntry> curv = controller.GetCurrentSidebarEntries(ExplorerCategory.CloudProvider);
            if (curv != null)
            {
                entries.AddRange(curv);
            }
            List<IExplorerEntry> curv2 = controller.GetCurrentSidebarEntries(ExplorerCategory.GroupFolder);
            if (curv2 != null)
            {
                entries.AddRange(curv2);
            }
            Entries = new ObservableCollection<IExplorerEntry>(entries);

            List<IExplorerCandidate> cad = new List<IExplorerCandidate>();
            cad.AddRange(controller.GetSideBarCandidates(ExplorerCategory.Favourites));
            cad.AddRange(controller.GetSideBarCandidates(ExplorerCategory.CloudProvider));
            cad.AddRange(controller.GetSideBarCandidates(ExplorerCategory.GroupFolder));
            PickCollection = new ObservableCollection<IExplorerCandidate>(cad);
            // GetDefaultView returns the shared default view of PickCollection, so any binding to
            // that default view sees the same filter, grouping and sort. The "Category" and "Name"
            // property paths must exist on the item types.
            CandidateCollectionView = CollectionViewSource.GetDefaultView(PickCollection);
            CandidateCollectionView.Filter = FilterCurrentEntries;
            CandidateCollectionView.GroupDescriptions.Clear();
            CandidateCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            CandidateCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            EntryCollectionView = CollectionViewSource.GetDefaultView(Entries);
            EntryCollectionView.GroupDescriptions.Clear();
            EntryCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            EntryCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }


        /// <summary>
        /// The controller removes the entry and returns a candidate for it, and that candidate goes
        /// back into PickCollection. The entry is removed from Entries before the candidate is
        /// added, so the filter already lets the candidate through when it arrives.
        /// </summary>
        private void RemoveEntry(object obj)
        {
            IExplorerCandidate can = controller.RemoveSidebarEntry((IExplorerEntry)obj);
            Entries.Remove((IExplorerEntry)obj);
            PickCollection.Add(can);

        }

        /// <summary>
        /// The controller turns the candidate into an entry. That entry joins Entries while the
        /// candidate leaves PickCollection, and Refresh then re-applies grouping and sorting to the
        /// entry view.
        /// </summary>
        private void AddEntry(object obj)
        {
            IExplorerEntry can = controller.CreateSidebarEntry((IExplorerCandidate)obj);
            Entries.Add(can);
            PickCollection.Remove((IExplorerCandidate)obj);
            EntryCollectionView.Refresh();
        }

        /// <summary>
        /// A candidate is hidden when its Category equals an entry's Category and its RegistryID
        /// matches ignoring case. For example, a candidate whose RegistryID is the lower-case form
        /// of an entry's ID in the same category is filtered out.
        /// </summary>
        private bool FilterCurrentEntries(object obj)
        {
            IExplorerCandidate cand = (IExplorerCandidate)obj;
            foreach(IExplorerEntry entry in Entries)
            {
                if(cand.Category.Equals(entry.Category) && cand.RegistryID.Equals(entry.RegistryID, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
