namespace GreetingCardMaker.Model
{
    /// <summary>
    /// A partner's logo and the link its entry opens.
    /// </summary>
    public class ImageLink
    {
        public ImageLink(string image, string link)
        {
            Image = image;
            Link = link;
        }

        public string Image { get; }

        public string Link { get; }
    }
}
