using AbCommons.Helper;
using RenvaZa.Utils.Exceptions;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The twitter class, inherits from SocialService
    /// </summary>
    public class Twitter : SocialService
    {
        /// <summary>
        /// constructor for the Twitter class
        /// </summary>
        public Twitter(string linkUrl, string message, string via)
        {
            SocialNetwork = SocialNetwork.Twitter;
            LinkUrl = linkUrl;
            Message = message;

            // Blank via values are skipped so no empty via parameter is stored.
            if (!string.IsNullOrWhiteSpace(via))
            {
                Via = via;
            }
        }

        /// <summary>
        /// method to compose twitter url that can be use to make a post on twitter.com
        /// </summary>
        public sealed override void ComposeUrl()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                return;
            }

            var url = "https://twitter.com/intent/tweet?url=" + LinkUrl;
            // The text and via parameters are added only when they are not blank; the url
            // parameter is always present.
            if (!string.IsNullOrWhiteSpace(Message))
            {
                url = url + "&text=" + Message;
            }

            if (!string.IsNullOrWhiteSpace(Via))
            {
                url = url + "&via=" + Via;
            }

            ShareUrl = url;
        }

        public override bool PostNow()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                throw new EmptyUrlException();
            }
            ComposeUrl();
            InternetHelper.OpenUrl(ShareUrl);
            // Always false, because the tweet is sent by the user in the browser.
            return false;
        }
    }
}
