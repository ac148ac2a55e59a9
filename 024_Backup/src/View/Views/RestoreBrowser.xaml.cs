/*
 * Code-behind for the view where restore items are browsed: it passes the search text and the
 * list's current selection to the RestoreModel held in DataContext, and its ready handler asks the
 * injected FormSwitcher to show the injected RestoreInfo view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiUtils;
using Backup.Model.Vo;
using Backup.ViewModel;

namespace Backup.View.Views
{
	/// <summary>
	/// Interaction logic for RestoreBrowser.xaml
	/// </summary>
	public partial class RestoreBrowser : UserControl
	{
		public RestoreBrowser(FormSwitcher formSwitcher, RestoreInfo restoreInfo)
		{
			this.InitializeComponent();
			_formSwitcher = formSwitcher;
			_restoreInfo = restoreInfo;
		}

		private void BackArrow_Back(object sender, MouseButtonEventArgs e)
		{
			if (NaviBack != null)
			{
				NaviBack(this, null);
			}
		}

	    public event EventHandler NaviBack;

		private readonly FormSwitcher _formSwitcher;
		private RestoreInfo _restoreInfo;

		private void SearchStringChangedHandler(object sender, TextChangedEventArgs e)
		{
			var vm = DataContext as RestoreModel;
			// Texts shorter than three characters clear the search: "ab" sets an empty string,
			// while "abc" is passed on. DataContext must already be a RestoreModel, otherwise the
			// as-cast yields null and this line throws.
			vm.SearchString = (m_searchBox.Text.Length >= 3)?m_searchBox.Text:"";
		}

		private void SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
		{
			var vm = DataContext as RestoreModel;
			vm.SetSelection(BackupEntriesList.SelectedItems.Cast<BackupEntryVo>().ToList());
		}

		private void M_ready_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Before RestoreInfo is shown, its back arrow is wired to return to this view with a
			// backward move; each click adds one more handler here.
			_restoreInfo.NaviBack += (c, d) =>
				{
					_formSwitcher.ShowForm(this, FormSwitcher.MoveingTypes.Back);
				};
			_formSwitcher.ShowForm(_restoreInfo);
		}

	}
}
