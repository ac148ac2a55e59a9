/*
 * Small window owned by the main window that shows a localized title; clicking the link opens the
 * localized SVA_Link with Process.Start, then closes the window, or shows the exception message if
 * starting fails.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Backup.View.Windows
{
	/// <summary>
	/// Interaction logic for ShadowCopyAdvertsViewer.xaml
	/// </summary>
	public partial class ShadowCopyAdvertsViewer : Window
	{
		public ShadowCopyAdvertsViewer()
		{ this.Owner = System.Windows.Application.Current.MainWindow;
			this.InitializeComponent();

      Titlebar.Title = App.CurrentLanguage.SVA_Title;
		}

    private void Link_Click(object sender, MouseButtonEventArgs e)
    {
      try
      {
        Process.Start(App.CurrentLanguage.SVA_Link);
        this.Close();
      }
      
      catch (Exception ex)
      {
        MsgBox.Show(ex.Message);
      }
      
    }
	}
}
