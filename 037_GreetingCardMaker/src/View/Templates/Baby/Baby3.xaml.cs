
namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby3.xaml
    /// </summary>
    public partial class Baby3 : System.Windows.Controls.UserControl
    {
        public Baby3()
        {
            // Assigns BackgoundTemplate and text; both are null before this call.
            InitializeComponent();
        }
    }
}
