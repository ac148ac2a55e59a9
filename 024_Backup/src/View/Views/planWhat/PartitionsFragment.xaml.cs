/*
 * Lets the user choose partitions, given as LogicalDisk entries, and mirrors the choice into the
 * model's SelectedDisks. Disks preselected before the list fills are parked until its first item
 * change, then matched to the listed disks by volume serial number.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using DeviceNotificationService;

namespace Backup.View.Views.planWhat
{
	public partial class PartitionsFragment: UserControl
	{
		private IList<LogicalDisk> _preselection;
		private bool _isCollectionLoadedForTheFirstTime;

		public PartitionsFragment()
		{
			InitializeComponent();
			((INotifyCollectionChanged)DisksList.Items).CollectionChanged += ListBox_CollectionChanged;
		}

		public void SetSelection(IList<LogicalDisk> selectedItems)
		{
			if (!_isCollectionLoadedForTheFirstTime)
			{
				_preselection = selectedItems;
				return;
			}
			// Disks are matched by VolumeSerialNumber, not by reference, so a stored disk object
			// selects the list's own object for the same volume. Only the first match is taken,
			// and a disk with no listed match is skipped.
			foreach (LogicalDisk selectedItem in selectedItems)
			{
				foreach (LogicalDisk listItem in DisksList.Items)
				{
					if (listItem.VolumeSerialNumber == selectedItem.VolumeSerialNumber)
					{
						DisksList.SelectedItems.Add(listItem);
						break;
					}
				}
			}
		}

		private void ListBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The flag is set before the call below, so SetSelection matches and selects instead
			// of parking the list again.
			_isCollectionLoadedForTheFirstTime = true;
			((INotifyCollectionChanged)DisksList.Items).CollectionChanged -= ListBox_CollectionChanged;
			if (_preselection == null)
			{return;}

			SetSelection(_preselection);
			_preselection = null;
		}

		/// <summary>
		/// Adds to and removes from SelectedDisks as the selection changes, and ignores the change
		/// when no BackupPlanModel is bound.
		/// </summary>
		private void DisksChangedHandler(object sender, SelectionChangedEventArgs e)
		{
			var model = DataContext as Backup.ViewModel.BackupPlanModel;
			if (model != null && e.AddedItems != null)
			{
				foreach (object item in e.AddedItems)
				{
					model.SelectedDisks.Add(item as LogicalDisk);
				}
			}
			if (model != null && e.RemovedItems != null)
			{
				foreach (object item in e.RemovedItems)
				{
					model.SelectedDisks.Remove(item as LogicalDisk);
				}
			}
		}
	}
}
