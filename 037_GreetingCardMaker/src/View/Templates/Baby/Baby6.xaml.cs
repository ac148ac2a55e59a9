using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby6.xaml
    /// </summary>
    public partial class Baby6 : UserControl
    {
        public Baby6()
        {
            // Assigns the background and both text boxes, text and text2.
            InitializeComponent();
        }
    }
}
