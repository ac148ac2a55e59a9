using System.Security.Principal;
using System.Windows;
using System.Windows.Input;

namespace WashAndGo.Dialog {
   /// <summary>
   /// Interaktionslogik für CreatePassword.xaml
   /// </summary>
   public partial class CreatePassword : Window {
      #region constructors

      /// <summary>
      /// creates a new instance with default values
      /// </summary>
      public CreatePassword() {
         // No result properties; success is signalled only through DialogResult and the values
         // written into App.Settings.
         InitializeComponent();

         App.Settings.LanguageChanged += (e, o) => setLang();

         setLang();

         // Return in the confirmation box behaves like the okay button, with the same checks.
         m_password2.KeyUp += M_password2_KeyUp;
      }

      private void M_password2_KeyUp(object sender, KeyEventArgs e) {
         if(e.Key.Equals(Key.Return)) {
            // Null arguments are fine because the handler ignores sender and e.
            m_okay_Click(null , null);
         }
      }
      #endregion

      

      #region methodes

      /// <summary>
      /// sets the Language
      /// </summary>
      private void setLang() {
         try {
            m_passwordText.Text = App.Settings.GetTranslatedString("dlg.createpw.1");
            m_passwordText2.Text = App.Settings.GetTranslatedString("dlg.createpw.2");
            m_cancelText.Text = App.Settings.GetTranslatedString("dlg.createpw.cancel");
            m_okayText.Text = App.Settings.GetTranslatedString("dlg.createpw.okay");
            m_otherUsersText.Text = App.Settings.GetTranslatedString("dlg.createpw.other.user");
         } catch { }
      }
      #endregion

      #region events

      /// <summary>
      /// The cancel button was clicked
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void m_cancel_Click(object sender, RoutedEventArgs e) {
         DialogResult = false;
      }

      /// <summary>
      /// The okay button was clicked
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void m_okay_Click(object sender, RoutedEventArgs e) {
         // A password of only spaces counts as empty and is rejected; the comparison below is
         // exact, so case and spacing must match.
         if (string.IsNullOrWhiteSpace(m_password.Password)) {
            MessageBox.Show(App.Settings.GetTranslatedString("msg.enter.password"), App.Settings.GetTranslatedString("msgtitle.password.is.empty"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
         }
         if(m_password.Password != m_password2.Password) {
            MessageBox.Show(App.Settings.GetTranslatedString("msg.password.not.equal"), App.Settings.GetTranslatedString("msgtitle.password.repetition"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
         }

         App.Settings.Password = m_password.Password;
         // The checkbox has no third state, so IsChecked always holds a value here. Checked means
         // the owner is exempt from entering the password.
         App.Settings.PasswordOwnerNeedPassword = !m_onlyOtherUsersNeedThePassword.IsChecked.Value;
         // The owner is the Windows account running the process at the moment the password is
         // saved.
         App.Settings.PasswordOwner = WindowsIdentity.GetCurrent().Name;

         DialogResult = true;
      }
      #endregion

      #region static methodes

      /// <summary>
      /// Shows a password entry dialog and returns true or false
      /// if the password was changed.
      /// </summary>
      /// <returns>
      /// True if the password is created or changed; otherwise false.
      /// </returns>
      public static bool SetPassword() {
         var result = false;

         // With an existing password the current one must be entered first; cancelling or a wrong
         // entry returns false without opening this dialog.
         if(!App.Settings.HasPassword || EnterPassword.AskForPassword()) {
            var cr = new CreatePassword();
            // Closing the window with no button leaves DialogResult false, so only a successful
            // okay yields true.
            result = cr.ShowDialog().HasValue ? cr.DialogResult.Value : false;
         }

         return result;
      }
      #endregion
   }
}
