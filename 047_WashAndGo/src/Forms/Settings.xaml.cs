/*
 * A WPF settings page that shows translated labels and option lists, copies the values in
 * App.Settings into its controls, and writes each user change straight back to App.Settings.
 * Construction loads the translations and re-runs them whenever App.Settings raises
 * LanguageChanged. setLang rebuilds every combo box list and then calls Update, which re-selects
 * entries from the stored values because clearing a list drops its selection. Most combo boxes
 * convert between list position and stored value with fixed offsets, so the order of items added
 * in setLang must match those offsets. Password, backup-password, folder and navigation buttons
 * hand off to dialogs, and the password panels refresh only when a dialog reports success.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace WashAndGo.Forms
{
    /// <summary>
    /// Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        #region Constructor

        /// <summary>
        /// Fills the translated texts at once and subscribes to LanguageChanged, so a later
        /// language switch refreshes the same controls without recreating the page.
        /// </summary>
        public Settings()
        {
            // Must run first because setLang and every handler touch the named elements that the
            // XAML creates.
            this.InitializeComponent(); 

            // The handler ignores its arguments and reruns setLang on each language change.
            App.Settings.LanguageChanged += new EventHandler(
                (e,o)=>
                    {
                        this.setLang();
                    }
                );

            // Initial fill with the current language. It also ends in Update, so the controls show
            // the stored values before Loaded fires.
            this.setLang();
        }

        #endregion

        #region set_lang 

        /// <summary>
        /// Assigns every label and rebuilds each list from translation keys. Items.Clear before
        /// each rebuild keeps repeated language changes from stacking duplicate entries. Clearing
        /// removes the selection, which raises SelectionChanged with SelectedIndex -1, and the
        /// closing Update call re-selects from the settings. Any exception aborts the remaining
        /// assignments and is swallowed, so labels already set keep the new text and later ones
        /// keep the old.
        /// </summary>
        private void setLang()
        { 
            try 
            {
                this.m_AssistentTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.assistenttitle");
                this.m_AssistentText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.assistenttext");


                this.m_cleanSelectionTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.cleanselection.title");
                this.m_cleanSelectionText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.cleanselection.text");

                
                this.m_searchExceptionTitle.Text= App.Settings.GetTranslatedString("dlg.forms.settings.searchexception.title");
                this.m_searchExceptionText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.searchexception.text");

            

                this.m_deleteMethodeTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.deletemethode.title");
                this.m_deleteMethodeText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.deletemethode.text");

                this.m_backupsTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.backups.title"); ;
                this.m_backupsInfo.Text = App.Settings.GetTranslatedString("dlg.forms.settings.backups.info"); ;
                this.m_createBackupsText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.create.backups");

                this.m_backupTimeText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.backup.time");
                this.m_backupSizeText.Text = App.Settings.GetTranslatedString("dlg.forms.settings.backup.size");;

                this.m_passwordTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.password.title");;
                this.m_passwordInfo.Text = App.Settings.GetTranslatedString("dlg.forms.settings.password.info");

                this.m_browserTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.browser.title");
                this.m_emlTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.eml.title");
                this.m_protocolsTitle.Text = App.Settings.GetTranslatedString("dlg.forms.settings.protocols.title");

                // One translated string fills both checkbox captions, the browser one and the
                // email one.
                this.m_showEmlDialogText.Text = this.m_showBrowserDialogText.Text = App.Settings.GetTranslatedString("forms.settings.show.browsers.dlg");

                this.m_logs_text.Text = App.Settings.GetTranslatedString("forms.settings.logs");

                 // delete methodes
                this.m_deleteMethodeComboBox.Items.Clear();
                // Item position becomes the stored value: the selection handler saves index + 1,
                // so the first item maps to DeleteMethods value 1, and this order must follow the
                // enum numbering. Example: choosing the third item (index 2) stores value 3.
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.fast.title"), 
                Text=App.Settings.GetTranslatedString("deleteMethode.fast.text") 
                });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.gost.title"), 
                Text=App.Settings.GetTranslatedString("deleteMethode.gost.text") 
                });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.dode.title"),  
                Text=App.Settings.GetTranslatedString("deleteMethode.dode.text") 
                });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.dodece.title"),
                 Text=App.Settings.GetTranslatedString("deleteMethode.dodece.text") 
                 });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.bruce.schneider.title"), 
                Text=App.Settings.GetTranslatedString("deleteMethode.bruce.schneider.text") 
                });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.vsitr.title"),
                 Text=App.Settings.GetTranslatedString("deleteMethode.vsitr.text") 
                 });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.peter.gutmann.title"), 
                Text=App.Settings.GetTranslatedString("deleteMethode.peter.gutmann.text") 
                });
                this.m_deleteMethodeComboBox.Items.Add(new Controls.DeleteMethodesItem() { 
                Title = App.Settings.GetTranslatedString("deleteMethode.normal.title"), 
                Text=App.Settings.GetTranslatedString("deleteMethode.normal.text") 
                });

                // backups saven for
                this.m_saveBackupsFor.Items.Clear();
                // Four entries, for one to four weeks. The selected index + 1 is stored in
                // SaveBackups, so index 1 stores 2.
                this.m_saveBackupsFor.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.weeks.1"));
                this.m_saveBackupsFor.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.weeks.2"));
                this.m_saveBackupsFor.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.weeks.3"));
                this.m_saveBackupsFor.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.weeks.4"));

                // backups save size
                
                this.m_maxFileSize.Items.Clear();
                // Six entries at indexes 0 to 5, stored unchanged as MaxFileSizeInGB.
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.0"));
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.1"));
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.2"));
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.3"));
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.4"));
                this.m_maxFileSize.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.file.size.5"));

                // browser
                this.m_browserAction.Items.Clear();
                // Update selects this list by the numeric value of BrowserAction, so the item
                // order must follow that enum. The selection handler instead matches the chosen
                // text.
                this.m_browserAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.browser.ignore"));
                this.m_browserAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.browser.close"));

                // eml
                this.m_emlAction.Items.Clear();
                this.m_emlAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.eml.ignore"));
                this.m_emlAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.eml.close"));

                // protocol
                this.m_protocolsAction.Items.Clear();
                // MProtocolTypeActionSelectionChanged maps indexes 0, 1 and 2 to PDF, TXT and
                // NO_PROTOCOL, so these three lines must keep this order.
                this.m_protocolsAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.washandgo.pdf"));
                this.m_protocolsAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.washandgo.text"));
                this.m_protocolsAction.Items.Add(App.Settings.GetTranslatedString("dlg.forms.settings.washandgo.noprotocol"));
         
                // Needed after the rebuild because the cleared lists lost their selection.
                this.Update();
            }catch
            { }
        }

        #endregion

        #region Assistent

        /// <summary>
        /// Opens the setup question dialog modally. Only a true result turns off DoInitQuestions;
        /// false or null leaves it unchanged.
        /// </summary>
        private void Link_Assistent(object sender, RoutedEventArgs routedEventArgs)
        {
            WashAndGo.Dialog.InitQuestions dlg = new Dialog.InitQuestions();
            if (dlg.ShowDialog() == true)
                App.Settings.DoInitQuestions = false;
        }

        #endregion

        #region Search Exception

        private void m_searchExceptionLink_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            // Swaps the current view through MainWindow instead of opening a modal window.
            MainWindow.SwitchToDialog(new Dialog.SearchExceptions());
        }
       
        #endregion

        #region Update

        /// <summary>
        /// Pushes the stored settings into the controls. Each assignment that changes a value
        /// raises the matching SelectionChanged or Checked/Unchecked handler, which writes the
        /// value back. The conversions here must therefore be exact inverses of those handlers.
        /// Example: DeleteMethod 3 selects index 2, and the handler stores 2 + 1 = 3 again.
        /// </summary>
        private void Update()
        {
            this.m_deleteMethodeComboBox.SelectedIndex =(int) App.Settings.DeleteMethod-1;
            
            this.m_useBackups.IsChecked = App.Settings.UseBackups;

            // SaveBackups 1 to 4 selects index 0 to 3, the reverse of
            // m_saveBackupsFor_SelectionChanged.
            this.m_saveBackupsFor.SelectedIndex = App.Settings.SaveBackups - 1;
             
            // No offset here, unlike the two conversions above, matching
            // m_maxFileSize_SelectionChanged.
            this.m_maxFileSize.SelectedIndex = App.Settings.MaxFileSizeInGB; 
        
           // browser
            this.m_browserAction.SelectedIndex = (int)App.Settings.BrowserAction;

            // protocol
            this.m_protocolsAction.SelectedIndex = (int)App.Settings.ProtocolsType;

            // eml
            this.m_emlAction.SelectedIndex = (int)App.Settings.EmailClientAction;

            this.m_showBrowserDialog.IsChecked = App.Settings.ShowBrowserActionDialog;
            this.m_showEmlDialog.IsChecked = App.Settings.ShowEmailClientActionDialog;
         

            // Refreshes which password panels are visible, since a password may have been set or
            // removed elsewhere.
            this.checkPassword();
            this.checkBackupPassword();
        }

        /// <summary>
        /// Re-syncs each time the control is loaded, picking up settings that changed while it was
        /// not shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Update();
        }

        #region check Passwords

        /// <summary>
        /// Shows the edit panel when a password exists and the create panel otherwise, so exactly
        /// one of the two is visible.
        /// </summary>
        private void checkPassword()
        {
            if (App.Settings.HasPassword)
            {
                this.m_passwordEdit.Visibility = Visibility.Visible;
                this.m_passwordNew.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.m_passwordEdit.Visibility = Visibility.Collapsed;
                this.m_passwordNew.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same visibility switch as checkPassword, driven by HasBackupPassword and the backup
        /// panels.
        /// </summary>
        private void checkBackupPassword()
        {
            if(App.Settings.HasBackupPassword)
            {
                this.m_backupPasswordEdit.Visibility = Visibility.Visible;
                this.m_backupPasswordNew.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.m_backupPasswordEdit.Visibility = Visibility.Collapsed;
                this.m_backupPasswordNew.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Delete Methods

        /// <summary>
        /// The guard skips the -1 that occurs while setLang clears the list, so a rebuild never
        /// overwrites the stored method. The cast applies before adding 1, so index 0 becomes
        /// DeleteMethods value 1.
        /// </summary>
        private void m_deleteMethodeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_deleteMethodeComboBox.SelectedIndex != -1)
                App.Settings.DeleteMethod = (Shredder.Shredder.DeleteMethods)this.m_deleteMethodeComboBox.SelectedIndex + 1;
        }

        #endregion

        #region Backup
       
        /// <summary>
        /// Enables the retention, size and backup-password controls and restores full opacity on
        /// the three panels. The Unchecked handler reverses both steps, dimming the panels to 0.2
        /// instead of hiding them.
        /// </summary>
        private void m_useBackups_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.UseBackups = true;
            this.m_saveBackupsFor.IsEnabled = true;
            this.m_maxFileSize.IsEnabled = true;

            this.m_backupPasswordChange.IsEnabled = true;
            this.m_backupPasswordCreate.IsEnabled = true;
            this.m_backupPasswordDelete.IsEnabled = true;


            this.stackPanel.Opacity = 1.0;
            this.stackPanel1.Opacity = 1.0;
            this.stackPanel2.Opacity = 1.0;
        }
        
        /// <summary>
        /// Mirrors the Checked handler, so the setting and the control states always change
        /// together.
        /// </summary>
        private void m_useBackups_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.UseBackups = false;
            this.m_saveBackupsFor.IsEnabled = false; 
            this.m_maxFileSize.IsEnabled = false;
            
            this.m_backupPasswordChange.IsEnabled = false;
            this.m_backupPasswordCreate.IsEnabled = false;
            this.m_backupPasswordDelete.IsEnabled = false;

            this.stackPanel.Opacity = 0.2;
            this.stackPanel1.Opacity = 0.2;
            this.stackPanel2.Opacity = 0.2;
        }

        /// <summary>
        /// Index 0 to 3 is stored as 1 to 4 weeks. The -1 guard stops a list rebuild from storing
        /// 0.
        /// </summary>
        private void m_saveBackupsFor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_saveBackupsFor.SelectedIndex != -1)
                App.Settings.SaveBackups = this.m_saveBackupsFor.SelectedIndex + 1;
        }

        /// <summary>
        /// Stored without offset, matching the Update conversion.
        /// </summary>
        private void m_maxFileSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_maxFileSize.SelectedIndex != -1)
                App.Settings.MaxFileSizeInGB = this.m_maxFileSize.SelectedIndex;

           
        }
        #endregion

        #region Password

        /// <summary>
        /// SetPassword's result decides whether the panels refresh; on false the view stays as it
        /// was.
        /// </summary>
        private void m_passwordCreate_Click(object sender, RoutedEventArgs e)
        {
            if (WashAndGo.Dialog.CreatePassword.SetPassword())
                this.checkPassword();
        }

        /// <summary>
        /// Uses the same SetPassword call as m_passwordCreate_Click.
        /// </summary>
        private void m_passwordChange_Click(object sender, RoutedEventArgs e)
        {
            if (WashAndGo.Dialog.CreatePassword.SetPassword())
                this.checkPassword();
        }

        /// <summary>
        /// The password is cleared only after AskForPassword succeeds. The parameterless overload
        /// is used here, while backup deletion passes the stored backup password.
        /// </summary>
        private void m_passwordDelete_Click(object sender, RoutedEventArgs e)
        {
            if (WashAndGo.Dialog.EnterPassword.AskForPassword())
            {
                App.Settings.Password = string.Empty;
                this.checkPassword();
            }

             
        }
 
        #endregion

        #region Clean ranges

        /// <summary>
        /// Swaps to the cleaning range view through MainWindow, like the search exception link.
        /// </summary>
        private void Link_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            MainWindow.SwitchToDialog(new Dialog.CleaningRange());
        }

        #endregion

        #region Backup Password

        /// <summary>
        /// On success, switches the backup panels from create to edit through checkBackupPassword.
        /// </summary>
        private void m_backupPasswordCreate_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            if (WashAndGo.Dialog.CreateBackupPassword.SetPassword())
                this.checkBackupPassword();

        }
         
        private void m_backupPasswordChange_Click(object sender, RoutedEventArgs e)
        {
            if (WashAndGo.Dialog.CreateBackupPassword.SetPassword())
                this.checkPassword();

        }

        /// <summary>
        /// Checks the entry against the stored BackupPassword before clearing it to an empty
        /// string. Only then are the panels updated.
        /// </summary>
        private void m_backupPasswordDelete_Click(object sender, RoutedEventArgs e)
        {
            if (WashAndGo.Dialog.EnterPassword.AskForPassword(App.Settings.BackupPassword))
            {
                App.Settings.BackupPassword = string.Empty;
                this.checkBackupPassword();
            }
        }
        #endregion

        #region log Folder

        /// <summary>
        /// Builds the log folder path under the roaming application-data folder and passes it to
        /// GuiUtils.Helper.CreateProcess.
        /// </summary>
        private void m_logs_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            if (!folder.EndsWith(@"/"))
                folder = folder.Insert(folder.Length, @"\");
            folder = folder.Insert(folder.Length, @"Obrotia\WashAndGo\log\");

            GuiUtils.Helper.CreateProcess(folder);
        }
        #endregion

        #region Browser Closing

        /// <summary>
        /// The checkbox state goes straight to the settings without confirmation; the Unchecked
        /// handler below stores false.
        /// </summary>
        private void m_showBrowserDialog_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowBrowserActionDialog = true;
        }

        private void m_showBrowserDialog_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowBrowserActionDialog = false;
        }

        #region Folder

        /// <summary>
        /// The dialog opens at the current BackupFolder. Only OK stores the choice, so cancelling
        /// keeps the old folder.
        /// </summary>
        private void m_setBackupFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = App.Settings.BackupFolder;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                App.Settings.BackupFolder = dlg.SelectedPath;
            }
        }

        
 
        #endregion

        #endregion

        #region Email Closing

        /// <summary>
        /// Same direct write-through as the browser checkbox, for the email client dialog flag.
        /// </summary>
        private void m_showEmlDialog_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowEmailClientActionDialog = true;
        }

        private void m_showEmlDialog_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowEmailClientActionDialog = false;
        }

        #endregion

        #region Browser Action Selectionchanged

        /// <summary>
        /// Uses the added item's text rather than its index, comparing it with the current
        /// translation of each action. Items that are not strings or are empty are skipped. Both
        /// comparisons run, so if the two translations were identical the close action would be
        /// stored last. Clearing the list adds no items, so a rebuild writes nothing.
        /// </summary>
        private void MBrowserActionSelectionchanged(object sender, SelectionChangedEventArgs e)
        {
           foreach(Object obj in e.AddedItems)
           {
               string str = obj as string;
               if (!string.IsNullOrEmpty(str))
               {
                   if (str.Equals(App.Settings.GetTranslatedString("dlg.forms.settings.browser.ignore")))
                   {
                       App.Settings.BrowserAction = Dialog.CloseBrowser.Actions.IgnoreBrowser;
                   }
                   if (str.Equals(App.Settings.GetTranslatedString("dlg.forms.settings.browser.close")))
                   {
                       App.Settings.BrowserAction = Dialog.CloseBrowser.Actions.CloseBrowser;
                   }
                   
               }
           }
        }

        #endregion

        #region Email Action Selectionchanged

        /// <summary>
        /// Same text matching as MBrowserActionSelectionchanged, mapping the chosen caption to the
        /// ignore or close email client action.
        /// </summary>
        private void MEmlActionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Object obj in e.AddedItems)
            {
                string str = obj as string;
                if (!string.IsNullOrEmpty(str))
                {
                    if (str.Equals(App.Settings.GetTranslatedString("dlg.forms.settings.eml.ignore")))
                    {
                        App.Settings.EmailClientAction = Dialog.CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT;
                    }
                    if (str.Equals(App.Settings.GetTranslatedString("dlg.forms.settings.eml.close")))
                    {
                        App.Settings.EmailClientAction = Dialog.CloseEmailClient.Actions.CLOSE_EMAIL_CLIENT;
                    }

                }
            }
        }

        #endregion

        #region Protocol Type Selectionchanged

        /// <summary>
        /// Maps by position. Any index other than 0, 1 or 2, such as -1 during a list rebuild,
        /// matches no case and leaves ProtocolsType unchanged.
        /// </summary>
        private void MProtocolTypeActionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           switch(this.m_protocolsAction.SelectedIndex)
           {
               case 0:
                   App.Settings.ProtocolsType = WashAndGo.Api.ProtocolsType.PDF;
                   break;
               case 1:
                   App.Settings.ProtocolsType = WashAndGo.Api.ProtocolsType.TXT;
                   break;
               case 2:
                   App.Settings.ProtocolsType = WashAndGo.Api.ProtocolsType.NO_PROTOCOL;
                   break;
           }  
        }
 

        #endregion

        #endregion
    }
}
