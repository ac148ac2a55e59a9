/*
 * Settings window that shows the version, fills the language list from Settings.GetLanguages and
 * writes user choices straight to static Settings members. Changing the language stores it and
 * retitles the window from App.CurrentLanguage. The update-check and software-rendering checkboxes
 * store their state on mouse down. Other handlers run a manual update check and launch a language
 * editor located next to the executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using AbFlexTrans;
using Backup.View.Controls;
using Microsoft.Expression.Media.Effects;

namespace Backup.View.Windows
{
  /// <summary>
  /// Interaction logic for SettingsView.xaml
  /// </summary>
  public partial class SettingsView : Window
  {
    public SettingsView()
    {
      this.Owner = Application.Current.MainWindow;
      InitializeComponent();

      m_languageList.Items.Clear(); //<-- Make sure we have no left over stuff in the combox
      Assembly assembly = Assembly.GetExecutingAssembly();
      // The shown year is 2010 plus the major version, so each major version step advances it by
      // one; the full version follows in brackets.
      int year = 2010 + App.GetVersion().Major;

      m_version.Text = String.Format("{0} ({1})", year, App.GetVersion().ToString());

      LanguageInfo[] langs = Settings.GetLanguages();
      foreach (LanguageInfo info in langs)
      {
        m_languageList.Items.Add(info);
      }

      // Selecting the stored language here raises SelectionChanged if it matches a list item,
      // which writes the same value back and sets the title.
      m_languageList.SelectedItem = Settings.Language;

      DataContext = new Settings();

    }

    private void m_languageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.Cursor = System.Windows.Input.Cursors.Wait;

      Settings.Language = (LanguageInfo)m_languageList.SelectedItem;

      Title = App.CurrentLanguage.SettingsView_Title;

      Titlebar.Title = App.CurrentLanguage.SettingsView_Title;
   
      this.Cursor = System.Windows.Input.Cursors.Arrow;
    }

    private void UpdateHandler(object sender, MouseButtonEventArgs e)
    {
      this.Cursor = Cursors.Wait;
      // The no-update message appears only when CheckForUpdates returns false.
      if (!App.CheckForUpdates(true))
      {
        MsgBox.Show(Settings.Language.GetEntry("msg.no.update"),350,200); 
      }
      this.Cursor = Cursors.Arrow;
    }

    private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      Settings.UPDATECHECK = Checkbox.IsSelected;
    }

    private void SettingsView_OnLoaded(object sender, RoutedEventArgs e)
    {
      Checkbox.Visibility = Visibility.Visible;
      m_languageList.Visibility = Visibility.Visible;
      GraphicCheckbox.Visibility = Visibility.Visible;
    }

    private void GraphicCheckbox_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      Settings.GRAPHIC = GraphicCheckbox.IsSelected;
      // Checked forces software-only rendering for the whole process; unchecked returns to the
      // default mode.
      RenderOptions.ProcessRenderMode = GraphicCheckbox.IsSelected ? RenderMode.SoftwareOnly : RenderMode.Default;
    }

    private void MissingLanguageClicked(object sender, MouseButtonEventArgs e)
    {
      Cursor = Cursors.Wait;
      try
      {
        // The editor is expected beside the running executable and is started with the argument
        // "default"; any failure is ignored and only the cursor is restored.
        string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)+"\\AbFlexTransEditor.exe";
 
        Process.Start(path, "default");
      }
      catch (Exception)
      {}
      Cursor = Cursors.Arrow;
    }
  }
}
