using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby5.xaml
    /// </summary>
    public partial class Baby5 : UserControl
    {
        public Baby5()
        {
            // Assigns the background and both text boxes, text and text2.
            InitializeComponent();
        }
    }
}
