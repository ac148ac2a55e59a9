/*
 * A second MainWindow type, in the View.Windows namespace, that loads its XAML and offers a help
 * command and a New command, both ending in message boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.Commands;
using NmGui.WebApi;
using WashAndGo.View.Windows;

namespace WashAndGo.View.Windows
{
        public partial class MainWindow
        {
            public ICommand HelpCommand = new RelayCommand(p => { MessageBox.Show("bla"); });

            public MainWindow()
            {
                InitializeComponent();
            }

            private void NewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                // The New command is enabled in every state.
                e.CanExecute = true;
            }

            private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                // Queries the registration through CoBiApi before the message box is shown.
                CoBiApi.GetCoBiRegistration();           
                MessageBox.Show("The New command was invoked");
            }
        }

}
