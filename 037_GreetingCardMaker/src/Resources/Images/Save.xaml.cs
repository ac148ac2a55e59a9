namespace GreetingCardMaker.Resources.Images
{
    /// <summary>
    /// The editor's save icon (a plain placeholder drawing).
    /// </summary>
    public partial class Save
    {
        public Save()
        {
            InitializeComponent();
        }
    }
}
