
namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby2.xaml
    /// </summary>
    public partial class Baby2 : System.Windows.Controls.UserControl
    {
        public Baby2()
        {
            // Creates only the background; this template has no editable text box.
            InitializeComponent();
        }
    }
}
