/*
 * Birthday card template whose layout and content are defined entirely in XAML; the code only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates.Birthdays
{
    /// <summary>
    /// Interaction logic for Birthday2.xaml
    /// </summary>
    public partial class Birthday2 : UserControl
    {
        

         public Birthday2()
        {
            InitializeComponent();
           
        }
     
       
    }
}
