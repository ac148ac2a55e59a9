using System.Windows;
using AbCommons.Helper;
using RenvaZa.Utils.Exceptions;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The GooglePlus Class, inherits from SocialService
    /// </summary>
    public class GooglePlus : SocialService
    {
        /// <summary>
        /// constructor for the GooglePlus class
        /// </summary>
        public GooglePlus(string linkUrl, string description)
        {
            SocialNetwork = SocialNetwork.GooglePlus;
            LinkUrl = linkUrl;
            Description = description;
            // This flag lets Share copy the description to the clipboard, since this share address
            // carries only the link.
            ShouldCopyMessageToClipboardOnClick = true;
        }

        /// <summary>
        /// method to compose a url for google plus
        /// </summary>
        public sealed override void ComposeUrl()
        {
            ShareUrl = $"https://plus.google.com/share?url={LinkUrl}";
        }

        public override bool PostNow()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                throw new EmptyUrlException();
            }
            ComposeUrl();
            InternetHelper.OpenUrl(ShareUrl);
            // Always false; the result cannot tell whether anything was posted.
            return false;
        }
    }
}
