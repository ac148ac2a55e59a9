using AbCommons.Helper;
using RenvaZa.Utils.Exceptions;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The Pinterest Class, inherits from SocialService
    /// </summary>
    public class Pinterest : SocialService
    {
        /// <summary>
        /// constructor for the Pinterest class
        /// </summary>
        public Pinterest(string linkUrl, string imageUrl, string comment)
        {
            SocialNetwork = SocialNetwork.Pinterest;
            LinkUrl = linkUrl;
            ImageUrl = imageUrl;
            Description = comment;
        }

        /// <summary>
        /// method to compose a url for pinterest
        /// </summary>
        public sealed override void ComposeUrl()
        {
            // Each part was escaped by its setter, '&' included, so no value splits the query.
            ShareUrl = "http://pinterest.com/pin/create/button/?url=" + LinkUrl + "&media=" + ImageUrl +
                       "&description=" + Description;
        }

        public override bool PostNow()
        {
            if (string.IsNullOrWhiteSpace(LinkUrl))
            {
                throw new EmptyUrlException();
            }
            ComposeUrl();
            InternetHelper.OpenUrl(ShareUrl);
            // Always false; only the browser is opened.
            return false;
        }
    }
}
