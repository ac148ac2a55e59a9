
namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby1.xaml
    /// </summary>
    public partial class Baby1 : System.Windows.Controls.UserControl
    {
        public Baby1()
        {
            // Creates only the background; this template has no editable text box.
            InitializeComponent();
        }
    }
}
