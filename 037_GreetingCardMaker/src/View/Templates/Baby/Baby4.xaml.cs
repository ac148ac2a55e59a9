
namespace GreetingCardMaker.View.Templates.Baby
{
    /// <summary>
    /// Interaction logic for Baby4.xaml
    /// </summary>
    public partial class Baby4 : System.Windows.Controls.UserControl
    {
        public Baby4()
        {
            // Assigns BackgoundTemplate and text; both are null before this call.
            InitializeComponent();
        }
    }
}
