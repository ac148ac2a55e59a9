/*
 * Birthday card template that loads its XAML and then sets the greeting text from code.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates.Birthdays
{
    /// <summary>
    /// Interaction logic for Birthday4.xaml
    /// </summary>
    public partial class Birthday4 : UserControl
    {

        public Birthday4()
        {
            InitializeComponent();
            // This must run after InitializeComponent, which creates the named text element; the
            // platform newline splits the greeting over two lines.
            text.Text = "Happy" + System.Environment.NewLine + "Birthday";
           
        }
    }
}
