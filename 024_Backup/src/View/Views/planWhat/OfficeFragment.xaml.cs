/*
 * Lets the user pick office file types and mirrors the picks into the model's SelectedFileTypes,
 * which the multimedia fragment and the custom file-type list also fill. A selection passed in
 * before the list has items is parked until the first item change, then applied.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Backup.ViewModel;

namespace Backup.View.Views.planWhat
{
	public partial class OfficeFragment: UserControl
	{
		private IList<FileType> _preselection;
		private bool _isCollectionLoadedForTheFirstTime;

		public OfficeFragment()
		{
			InitializeComponent();
			((INotifyCollectionChanged)OfficeFileTypeList.Items).CollectionChanged +=ListBox_CollectionChanged;
		}

		private void ListBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The flag is set first so that the SetSelection call below selects the items rather
			// than storing them again.
			_isCollectionLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)OfficeFileTypeList.Items).CollectionChanged -= ListBox_CollectionChanged;
			if (_preselection == null)
			{return;}

			SetSelection(_preselection);
			_preselection = null;
		}

		public void SetSelection(IList<FileType> selectedItems)
		{
			if (!_isCollectionLoadedForTheFirstTime)
			{
				_preselection = selectedItems;
				return;
			}
			foreach (FileType item in selectedItems)
			{
				OfficeFileTypeList.SelectedItems.Add(item);
			}
		}

		/// <summary>
		/// Added items go into SelectedFileTypes and removed ones come out; nothing happens when
		/// DataContext is not a BackupPlanModel.
		/// </summary>
		private void ChoiceChangedHandler(object sender, SelectionChangedEventArgs e)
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
	}
}
