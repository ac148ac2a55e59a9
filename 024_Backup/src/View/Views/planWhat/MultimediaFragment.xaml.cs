/*
 * Lets the user pick multimedia file types in a list box and mirrors the picks into the
 * SelectedFileTypes of the BackupPlanModel in DataContext. A selection passed to SetSelection
 * before the list has items is parked and applied on the first item change; later calls select
 * directly.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Backup.ViewModel;

namespace Backup.View.Views.planWhat
{
	public partial class MultimediaFragment: UserControl
	{
		private IList<FileType> _preselection;
		private bool _isCollectionLoadedForTheFirstTime;

		public MultimediaFragment()
		{
			InitializeComponent();
			((INotifyCollectionChanged)MultiMediaFileTypeListBox.Items).CollectionChanged += ListBox_CollectionChanged;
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
				MultiMediaFileTypeListBox.SelectedItems.Add(item);
			}
		}

		private void ChoiceChangedHandler(object sender, SelectionChangedEventArgs e)
		{
			BackupPlanModel model = DataContext as BackupPlanModel;
			if(model != null && e.AddedItems != null)
			{
				foreach( object item in e.AddedItems)
				{
					model.SelectedFileTypes.Add(item as FileType);
				}
			}
			if(model != null && e.RemovedItems != null)
			{
				foreach( object item in e.RemovedItems)
				{
					model.SelectedFileTypes.Remove(item as FileType);
				}
			}
		}

		private void ListBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Fires once: it marks the list loaded and unhooks itself before applying the parked
			// selection, so SetSelection selects instead of parking again.
			_isCollectionLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)MultiMediaFileTypeListBox.Items).CollectionChanged -= ListBox_CollectionChanged;
			if (_preselection == null)
			{return;}

			SetSelection(_preselection);
			_preselection = null;
		}
	}
}
