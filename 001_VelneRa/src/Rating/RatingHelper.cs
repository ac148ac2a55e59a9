using AbCommons.Helper;
using VelneRa.Helpers;
using VelneRa.Interfaces;
using System;

namespace VelneRa.Rating
{
    public class RatingHelper
    {
        public const string UrlForAutostartShowUserComments = "http://www.startup-vendor.example/pcfresh/autostarts/view/";
        public const string UrlForAutostartRate = "http://www.startup-vendor.example/pcfresh/autostarts/comment/";
        
        /// <summary>
        /// Helper to determine the Url showing the user comments for an autostart entry.
        /// </summary>
        /// <param name="lang">The lang.</param>
        /// <param name="entryName">The entry name.</param>
        /// <returns></returns>
        public static String GetUrlForAutostartShowUserComments(String lang, String entryName)
        {
            // A null or empty name gives "" rather than the bare base URL.
            if (!String.IsNullOrEmpty(entryName))
            {
                // The entry name is escaped as a single path segment, so spaces, non-ASCII and
                // reserved characters such as '?', '&' and '/' are escaped; the "?lang=" part is
                // escaped separately. Example: "My App" with "en" gives ".../view/My%20App?lang=en".
                return UrlForAutostartShowUserComments + Uri.EscapeDataString(entryName) + Uri.EscapeUriString("?lang=" + lang);
            }
            return "";

        }

        /// <summary>
        /// Gets the URL for autostart rate.
        /// </summary>
        /// <param name="lang">The lang.</param>
        /// <param name="entryName">The entry name.</param>
        /// <returns></returns>
        public static string GetUrlForAutostartRate(String lang, String entryName)
        {
            if (!String.IsNullOrEmpty(entryName))
            {
                return UrlForAutostartRate + Uri.EscapeDataString(entryName) + Uri.EscapeUriString("?lang=" + lang);
            }
            return "";
        }

        public static void LoadRatingUrl(String langString, IAutostartEntry entry)
        {
            // A null entry opens nothing.
            if (entry != null)
            {
                // Ratings of -2 or -1 open the rating page; any other value opens the comments
                // page.
                if (entry.UserRating == -2 || entry.UserRating == -1)
                {
                    String ratingUrl = RatingHelper.GetUrlForAutostartRate(langString, entry.Name);

                    InternetHelper.OpenUrl(ratingUrl);
                }
                else
                {
                    String ratingUrl = RatingHelper.GetUrlForAutostartShowUserComments(langString, entry.Name);

                    InternetHelper.OpenUrl(ratingUrl);
                }
            }
        }
    }
}
