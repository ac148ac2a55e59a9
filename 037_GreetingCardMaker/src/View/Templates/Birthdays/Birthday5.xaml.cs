/*
 * Birthday card template; its constructor only loads the XAML, so all of its content lives in the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates.Birthdays
{
    /// <summary>
    /// Interaction logic for Birthday5.xaml
    /// </summary>
    public partial class Birthday5 : UserControl
    {
        

        public Birthday5()
        {
            InitializeComponent();
            
        }
    }
}
