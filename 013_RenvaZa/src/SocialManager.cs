using RenvaZa.SocialNetworks;

namespace RenvaZa
{
    /// <summary>
    /// The SocialManager class
    /// it contains static method to post a badge
    /// </summary>
    public class SocialManager
    {
        /// <summary>
        /// Make a post on twitter.
        /// </summary>
        /// <param name="linkUrl">
        /// Mostly a URI, the URL of the badge
        /// </param>
        /// <param name="message">
        /// the text of the tweet
        /// </param>
        /// <param name="via">
        /// the via parameter, the twitter account to "via" from
        /// </param>
        /// <returns><see langword="true"/> when request is completed succefuly</returns>
        public static bool PostBadgeOnTwitter(string linkUrl,string message = null, string via = null)
        {
            var twitter = new Twitter(linkUrl, message, via);
            // PostNow only opens the share page in the browser and always returns false, so the
            // result never reports whether the tweet was posted.
            return twitter.PostNow();
        }

        /// <summary>
        /// Make a post on facebook.
        /// </summary>
        /// <param name="linkUrl">
        /// Mostly a URI, the URL of the badge
        /// </param>
        /// <returns><see langword="true"/> when request is completed succefuly</returns>
        public static bool PostBadgeOnFacebook(string linkUrl)
        {
            var facebook = new Facebook(linkUrl);
            return facebook.PostNow();
        }

        /// <summary>
        /// make a post on GooglePlus.
        /// </summary>
        /// <param name="linkUrl">
        /// Mostly a URI, the URL of the badge
        /// </param>
        /// <returns><see langword="true"/> when request is completed succefuly</returns>
        public static bool PostBadgeOnGooglePlus(string linkUrl)
        {
            // The description is passed as null, so nothing is set and Description keeps its empty
            // default.
            var googlePlus = new GooglePlus(linkUrl,null);
            return googlePlus.PostNow();
        }

        public static bool PostBadgeOnTumblr(string linkUrl, string comment)
        {
            // Title and via are passed as null; the Tumblr constructor ignores them and only the
            // link and comment reach the share address.
            var tumblr = new Tumblr(linkUrl, null , comment, null);
            return tumblr.PostNow();
        }
        /// <summary>
        /// The image address goes unchanged into the media parameter of the Pinterest share
        /// address.
        /// </summary>
        public static bool PostBadgeOnPinterest(string linkUrl, string imageUrl, string comment)
        {
            var pinterest = new Pinterest(linkUrl, imageUrl, comment);
            return pinterest.PostNow();
        }
    }
}
