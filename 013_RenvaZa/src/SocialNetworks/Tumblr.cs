using AbCommons.Helper;
using RenvaZa.Utils.Exceptions;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The Tumblr class, inherits from SocialService
    /// </summary>
    public class Tumblr : SocialService
    {
        /// <summary>
        /// constructor for the Tumblr class
        /// </summary>
        public Tumblr(string linkUrl, string title, string comment, string via)
        {
            SocialNetwork = SocialNetwork.Tumblr;

            // Remove 'http://' and 'https://' from the url as tumblr always said it is an invalid url
            if (linkUrl.Contains("https://"))
            {
                LinkUrl = linkUrl.Substring(8);
            }
            else if (linkUrl.Contains("http://"))
            {
                LinkUrl = linkUrl.Substring(7);
            }
            else
            {
                LinkUrl = linkUrl;
            }
            
            // Title and via are accepted but not stored.
            Description = comment;
        }

        /// <summary>
        /// method to compose a url for tumblr
        /// </summary>
        public sealed override void ComposeUrl()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                return;
            }

            // Without a description only the link is shared.
            if (string.IsNullOrWhiteSpace(Description))
            {
                ShareUrl = $"https://www.tumblr.com/share/link?url={LinkUrl}";
                return;
            }

            // Compose the Tumblr message
            var url = "https://www.tumblr.com/share/link";
            url += $"?url={LinkUrl}";
            url += $"&description={Description}";

            ShareUrl = url;
        }

        public override bool PostNow()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                throw new EmptyUrlException();
            }

            // ComposeUrl sets ShareUrl whenever LinkUrl is present, which was
            // checked above.
            ComposeUrl();
            InternetHelper.OpenUrl(ShareUrl);
            // Always false; only the browser is opened.
            return false;
        }
    }
}
