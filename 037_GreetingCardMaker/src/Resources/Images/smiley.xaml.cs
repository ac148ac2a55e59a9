namespace GreetingCardMaker.Resources.Images
{
    /// <summary>
    /// The icon the save icon turns into once a card is saved (a plain placeholder drawing).
    /// </summary>
    public partial class smiley
    {
        public smiley()
        {
            InitializeComponent();
        }
    }
}
