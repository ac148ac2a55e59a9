using System.Windows;
using AbCommons.Helper;
using RenvaZa.Utils.Exceptions;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The Facebook class, inherits from SocialService
    /// </summary>
    public class Facebook : SocialService
    {
        /// <summary>
        /// constructor for the Facebook class
        /// </summary>
        public Facebook(string linkUrl)
        {
            SocialNetwork = SocialNetwork.Facebook;
            LinkUrl = linkUrl;
        }

        /// <summary>
        /// method to compose a url for fb
        /// </summary>
        public sealed override void ComposeUrl()
        {
            // LinkUrl was already escaped by its setter, so it is appended without further
            // encoding.
            ShareUrl = "https://www.facebook.com/sharer/sharer.php?u=" + LinkUrl;
        }

        public override bool PostNow()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                throw new EmptyUrlException();
            }
            ComposeUrl();
            InternetHelper.OpenUrl(ShareUrl);
            // Always false, because opening the browser says nothing about whether the share was
            // made.
            return false;
        }
    }
}
