/*
 * Edits the custom part of a backup plan: chosen files, folders and file types, each shown in a
 * list box whose selection is mirrored into the BackupPlanModel held in DataContext. A
 * preselection passed in before a list has items is parked and applied when that list's items
 * first change. New entries come from a folder browser, a file dialog or a CreateFileTypeViewer;
 * each is put into the model and then selected. Deleting finds the clicked row's ListBoxItem in
 * the visual tree and removes its item from both the full and the selected collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media;
using Backup.View.Windows;
using Backup.ViewModel;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Backup.View.Views.planWhat
{
	public partial class IndividualContentFragment: UserControl
	{
		/// <summary>
		/// A selection handed to SetCustomFilesListSelection before the list had items is held here
		/// until the first item change applies it, then cleared.
		/// </summary>
		private IList<string> _preselectionCustomFilesList;
		/// <summary>
		/// Becomes true on the first change to the list's items and never resets; the folder and
		/// file-type pairs below follow the same scheme.
		/// </summary>
		private bool _isCollectionCustomFilesListLoadedForTheFirstTime;
		private IList<string> _preselectionCustomFolderList;
		private bool _isCollectionCustomFolderListLoadedForTheFirstTime;
		private IList<FileType> _preselectionIndividualFileTypesList;
		private bool _isCollectionIndividualFileTypesListLoadedForTheFirstTime;

		public IndividualContentFragment()
		{
			// InitializeComponent must run first so the three list boxes exist before their Items
			// collections are hooked; each handler fires once and then unhooks itself.
			InitializeComponent();
			((INotifyCollectionChanged)CustomFilesList.Items).CollectionChanged += CustomFilesList_OnCollectionChanged;
			((INotifyCollectionChanged)CustomFolderList.Items).CollectionChanged += CustomFolderList_OnCollectionChanged;
			((INotifyCollectionChanged)IndividualFileTypesList.Items).CollectionChanged += IndividualFileTypesList_OnCollectionChanged;
		}

		private void CustomFilesList_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Set before the parked selection is applied so the call below selects directly
			// instead of parking the list again.
			_isCollectionCustomFilesListLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)CustomFilesList.Items).CollectionChanged -= CustomFilesList_OnCollectionChanged;
			if (_preselectionCustomFilesList == null)
			{return;}

			SetCustomFilesListSelection(_preselectionCustomFilesList);
			_preselectionCustomFilesList = null;
		}

		public void SetCustomFilesListSelection(IList<string> selectedItems)
		{
			// Example: called with ["a.txt"] while the list is still empty, the list is stored;
			// when items arrive, the handler calls back here and a.txt is selected. A second call
			// before loading replaces the first list rather than merging with it.
			if (!_isCollectionCustomFilesListLoadedForTheFirstTime)
			{
				_preselectionCustomFilesList = selectedItems;
				return;
			}
			foreach (string item in selectedItems)
			{
				CustomFilesList.SelectedItems.Add(item);
			}
		}

		private void CustomFolderList_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_isCollectionCustomFolderListLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)CustomFolderList.Items).CollectionChanged -= CustomFolderList_OnCollectionChanged;
			if (_preselectionCustomFolderList == null)
			{return;}

			SetCustomFolderListSelection(_preselectionCustomFolderList);
			_preselectionCustomFolderList = null;
		}

		public void SetCustomFolderListSelection(IList<string> selectedItems)
		{
			if (!_isCollectionCustomFolderListLoadedForTheFirstTime)
			{
				_preselectionCustomFolderList = selectedItems;
				return;
			}
			foreach (string item in selectedItems)
			{
				CustomFolderList.SelectedItems.Add(item);
			}
		}

		private void IndividualFileTypesList_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_isCollectionIndividualFileTypesListLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)IndividualFileTypesList.Items).CollectionChanged -= IndividualFileTypesList_OnCollectionChanged;
			if (_preselectionIndividualFileTypesList == null)
			{return;}

			SetIndividualFileTypesSelection(_preselectionIndividualFileTypesList);
			_preselectionIndividualFileTypesList = null;
		}

		public void SetIndividualFileTypesSelection(IList<FileType> selectedItems)
		{
			if (!_isCollectionIndividualFileTypesListLoadedForTheFirstTime)
			{
				_preselectionIndividualFileTypesList = selectedItems;
				return;
			}
			foreach (FileType item in selectedItems)
			{
				IndividualFileTypesList.SelectedItems.Add(item);
			}
		}

		private void NewFolderHandler(object sender, MouseButtonEventArgs e)
		{
			// With the new-folder button off, only folders that already exist can be picked.
			FolderBrowserDialog folder = new FolderBrowserDialog {ShowNewFolderButton = false};

			// The using block disposes the dialog on every exit, including the early return on
			// cancel.
			using (folder)
			{
				DialogResult result = folder.ShowDialog();
				if (result != DialogResult.OK)
				{
					return;
				}

				BackupPlanModel model = DataContext as BackupPlanModel;
				// A missing model throws here, while NewFileTypeHandler simply stops in the same
				// case.
				if (model == null)
				{
					throw new InvalidOperationException();
				}
				// The path is added to the model before it is selected, so the list holds the
				// entry by the time it joins the selection.
				model.CustomFolder.Add(folder.SelectedPath);
				CustomFolderList.SelectedItems.Add(folder.SelectedPath);
			}
		}

		private void NewFileHandler(object sender, MouseButtonEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			// ShowDialog returns a nullable bool, and only true counts as confirmation.
			bool? result = dlg.ShowDialog();
			if (result != true)
			{
				return;
			}
			BackupPlanModel model = DataContext as BackupPlanModel;
			if (model == null)
			{
				throw new InvalidOperationException();
			}
			model.CustomFiles.Add(dlg.FileName);
			CustomFilesList.SelectedItems.Add(dlg.FileName);
		}

		private void NewFileTypeHandler(object sender, MouseButtonEventArgs e)
		{
			BackupPlanModel model = DataContext as BackupPlanModel;

			var createFileType = new CreateFileTypeViewer();
			bool? result = createFileType.ShowDialog();
			if (result != true)
			{
				return;
			}

			// The new type goes into the global Settings list and is saved before the model check,
			// so it persists even when no plan is bound; only a bound plan also gets it added and
			// selected.
			Settings.FILE_TYPES.Add(createFileType.FileType);
			Settings.SaveFileTypes();
			if (model == null)
			{
				return;
			}
			model.IndividualFileTypes.Add(createFileType.FileType);
			IndividualFileTypesList.SelectedItems.Add(createFileType.FileType);
		}

		private void DeleteFromCustomFilesListHandler(object sender, MouseButtonEventArgs e)
		{
			// The clicked element sits inside a list row, and that row's DataContext is the item
			// to drop; it is removed from the selected collection too, so the plan keeps no
			// selection of an entry it no longer lists.
			string context = GetDataContextFromListbox(sender as DependencyObject) as string;
			GetModel().CustomFiles.Remove(context);
			GetModel().SelectedCustomFiles.Remove(context);
		}

		private void DeleteFromCustomFolderListHandler(object sender, MouseButtonEventArgs e)
		{
			string context = GetDataContextFromListbox(sender as DependencyObject) as string;
			GetModel().CustomFolder.Remove(context);
			GetModel().SelectedCustomFolder.Remove(context);
		}

		private void DeleteFromIndividualFileListHandler(object sender, MouseButtonEventArgs e)
		{
			FileType context = GetDataContextFromListbox(sender as DependencyObject) as FileType;
			GetModel().IndividualFileTypes.Remove(context);
			GetModel().SelectedFileTypes.Remove(context);
		}

		/// <summary>
		/// Used by the delete handlers; throws InvalidOperationException when DataContext is not a
		/// BackupPlanModel.
		/// </summary>
		private BackupPlanModel GetModel()
		{
			BackupPlanModel model = DataContext as BackupPlanModel;
			if (model == null)
			{
				throw new InvalidOperationException();
			}
			return model;
		}

		private object GetDataContextFromListbox(DependencyObject childOfListbox)
		{
			// A sender that is not a DependencyObject arrives here as null and raises
			// InvalidDataException.
			if (childOfListbox == null)
			{
				throw new InvalidDataException();
			}
			ListBoxItem element = (ListBoxItem)FindAncestor(childOfListbox, typeof(ListBoxItem));
			if (element == null)
			{
				throw new Exception();
			}
			return element.DataContext;
		}

		private DependencyObject FindAncestor(DependencyObject child, Type ancestor)
		{
			// Climbs the visual tree one parent per recursive call; the check compares exact
			// types, so a subclass of the requested type does not count as a match.
			DependencyObject parent = VisualTreeHelper.GetParent(child);
			if (ancestor != parent.GetType())
			{
				return FindAncestor(parent, ancestor);
			}
			return parent;
		}

		/// <summary>
		/// Mirrors this list's selection into SelectedFileTypes, the same collection the multimedia
		/// and office fragments write to, by adding added items and removing removed ones.
		/// </summary>
		private void BackupEntriesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			BackupPlanModel model = DataContext as BackupPlanModel;
			if (model != null && e.AddedItems != null)
			{
				foreach (object item in e.AddedItems)
				{
					model.SelectedFileTypes.Add(item as FileType);
				}
			}
			if (model != null && e.RemovedItems != null)
			{
				foreach (object item in e.RemovedItems)
				{
					model.SelectedFileTypes.Remove(item as FileType);
				}
			}
		}

		/// <summary>
		/// Same mirroring for folder paths, into SelectedCustomFolder.
		/// </summary>
		private void CustomFolderList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			BackupPlanModel model = DataContext as BackupPlanModel;
			if (model != null && e.AddedItems != null)
			{
				foreach (object item in e.AddedItems)
				{
					model.SelectedCustomFolder.Add(item as string);
				}
			}
			if (model != null && e.RemovedItems != null)
			{
				foreach (object item in e.RemovedItems)
				{
					model.SelectedCustomFolder.Remove(item as string);
				}
			}
		}

		/// <summary>
		/// Same mirroring for file paths, into SelectedCustomFiles.
		/// </summary>
		private void CustomFilesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			BackupPlanModel model = DataContext as BackupPlanModel;
			if (model != null && e.AddedItems != null)
			{
				foreach (object item in e.AddedItems)
				{
					model.SelectedCustomFiles.Add(item as string);
				}
			}
			if (model != null && e.RemovedItems != null)
			{
				foreach (object item in e.RemovedItems)
				{
					model.SelectedCustomFiles.Remove(item as string);
				}
			}
		}
	}
}
