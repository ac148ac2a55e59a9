using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Dialog {
   /// <summary>
   /// Interaktionslogik für CloseEmailClient.xaml
   /// </summary>
   public partial class CloseEmailClient : Window {
      #region private properties
      /// <summary>
      /// Static, so the list is shared by every instance and lives for the whole process; nothing
      /// in this class adds to it or reads it.
      /// </summary>
      private static readonly List<long> _ignoredEmailCleanerIds = new List<long>();
      /// <summary>
      /// Gets Email-Clients which where closed once.
      /// </summary>
      public static List<long> IgnoredEmailCleanerIds { get { return _ignoredEmailCleanerIds; } }
      #endregion


      #region public Properties
      /// <summary>
      /// If the Thunderbird has been detected, highlight it in the grid with this value.
      /// </summary>
      public bool Thunderbird
      {
         get
         {
            // Only an opacity of exactly 1 reads as highlighted.
            return m_thunderbird.Opacity == 1;
         }
         set
         {
            if(value)
               m_thunderbird.Opacity = 1;
            else
               m_thunderbird.Opacity = 0.3;
         }
      }

      /// <summary>
      /// If the Outlook has been detected, highlight it in the grid with this value.
      /// </summary>
      public bool Outlook
      {
         get
         {
            return m_outlook.Opacity == 1;
         }
         set
         {
            if(value)
               m_outlook.Opacity = 1;
            else
               m_outlook.Opacity = 0.3;
         }
      }

      /// <summary>
      /// If the Outlook was not detected, highlight the Outlook Express / Windows Mail in the grid with this value.
      /// </summary>
      public bool OeWinMail
      {
         get
         {
            return m_oeWinMail.Opacity == 1;
         }
         set
         {
            // Outlook takes precedence: Windows Mail is highlighted only if Outlook is not
            // highlighted at the moment of this call. Set Outlook first, because setting it later
            // does not dim Windows Mail again.
            if(value && !Outlook)
               m_oeWinMail.Opacity = 1;
            else
               m_oeWinMail.Opacity = 0.3;
         }
      }

      /// <summary>
      /// Gets the action, what you want to do.
      /// </summary>
      public Actions Action { get; private set; } = Actions.IGNORE_EMAIL_CLIENT;
      #endregion


      #region constructors
      /// <summary>
      /// generates a new instance with default values.
      /// </summary>
      public CloseEmailClient() {
         // Action defaults to IGNORE_EMAIL_CLIENT, which is what a caller sees if the window is
         // closed without a button.
         InitializeComponent();

         // This subscription keeps the closed window alive and reacting to language changes for as
         // long as the settings exist.
         App.Settings.LanguageChanged += (e, o) => SetLang();

         SetLang();

         // Assigning IsChecked raises Checked or Unchecked, which stores the same value back into
         // the settings.
         m_showBrowserActions.IsChecked = App.Settings.ShowEmailClientActionDialog;
      }
      #endregion


      #region private Methodes

      /// <summary>
      /// loads and sets the Language out off the SettingsClass.
      /// </summary>
      private void SetLang() {
         // A failed lookup skips the rest of the texts silently.
         try {
            m_title.Text = App.Settings.GetTranslatedString("dlg.closeeml.title");
            m_info.Text = App.Settings.GetTranslatedString("dlg.closeeml.info");

            m_closeEmlAppsText.Text = App.Settings.GetTranslatedString("dlg.closebrowser.close.eml");
            m_ignoreEmailAppsText.Text = App.Settings.GetTranslatedString("dlg.closebrowser.ignore.eml");

            m_showAgainText.Text = App.Settings.GetTranslatedString("dlg.closeeml.show.again");
         }
         catch(System.Exception) { }
      }

      #endregion


      #region private events

      /// <summary>
      /// If the button M Ignore Browser was pressed, this event will be triggered.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void MIgnoreBrowserClick(object sender, RoutedEventArgs e) {
         Action = Actions.IGNORE_EMAIL_CLIENT;
         // Unlike the browser dialog, the choice is also stored in the settings as the remembered
         // email client action.
         App.Settings.EmailClientAction = Actions.IGNORE_EMAIL_CLIENT;

         // Ends a modal ShowDialog with true for either choice; callers must read Action to tell
         // them apart.
         DialogResult = true;
      }

      /// <summary>
      /// If the button M Close Browser was pressed, this event will be triggered.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void MCloseBrowserClick(object sender, RoutedEventArgs e) {
         Action = Actions.CLOSE_EMAIL_CLIENT;
         App.Settings.EmailClientAction = Actions.CLOSE_EMAIL_CLIENT;

         DialogResult = true;
      }

      /// <summary>
      /// If the box m Show Browser Actions check was checked, this event will be triggered.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void MShowBrowserActionsChecked(object sender, RoutedEventArgs e) {
         // Persisted immediately, even if the dialog is later closed without choosing an action.
         App.Settings.ShowEmailClientActionDialog = true;
      }

      /// <summary>
      /// If the box m Show Browser Actions check was unchecked, this event will be triggered.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void MShowBrowserActionsUnchecked(object sender, RoutedEventArgs e) {
         App.Settings.ShowEmailClientActionDialog = false;
      }

      #endregion


      #region nested type
      /// <summary>
      /// This help class represents all needed Actions
      /// </summary>
      public enum Actions { IGNORE_EMAIL_CLIENT, CLOSE_EMAIL_CLIENT }
      #endregion
   }
}
