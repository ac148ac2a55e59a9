/*
 * Keeps the user's favourite folders in a JSON file under the application's local app-data folder.
 * LoadFavourites reads that file and falls back to a built-in set of five known folders when
 * reading fails. UpdateFavourites writes back only the entries still flagged as favourites. Both
 * methods use the same path, which the constructor builds once.
 */
using AbCommons.Helper;
using AbDefault;
using FileFusion.Model;
using System;
using System.Collections.Generic;

namespace FileFusion.Helper
{
    public class FavouriteHelper
    {
        /// <summary>
        /// Starts with a backslash because it is appended directly to the folder path without a
        /// separator.
        /// </summary>
        private const string filename = "\\FavouriteFolder.json";
        private string folderPath;

        public FavouriteHelper()
        {
            folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation);
        }

        /// <summary>
        /// Builds fresh, unselected favourites from the system's default known-folder paths,
        /// returned in the order desktop, downloads, music, pictures, videos. Nothing is written to
        /// disk here.
        /// </summary>
        public List<FusionFolder> GetDefaultFavourites()
        {
            FusionFolder downloads = new FusionFolder
            {
                Info = new System.IO.DirectoryInfo(KnownFolders.GetDefaultPath(KnownFolder.Downloads)),
                IsSelected = false,
                isFavourite = true,
            };

            FusionFolder pictures = new FusionFolder
            {
                Info = new System.IO.DirectoryInfo(KnownFolders.GetDefaultPath(KnownFolder.Pictures)),
                IsSelected = false,
                isFavourite = true
            };

            FusionFolder music = new FusionFolder
            {
                Info = new System.IO.DirectoryInfo(KnownFolders.GetDefaultPath(KnownFolder.Music)),
                IsSelected = false,
                isFavourite = true
            };

            FusionFolder desktop = new FusionFolder
            {
                Info = new System.IO.DirectoryInfo(KnownFolders.GetDefaultPath(KnownFolder.Desktop)),
                IsSelected = false,
                isFavourite = true
            };
            FusionFolder videos = new FusionFolder
            {
                Info = new System.IO.DirectoryInfo(KnownFolders.GetDefaultPath(KnownFolder.Videos)),
                IsSelected = false,
                isFavourite = true
            };

            return new List<FusionFolder> { desktop, downloads, music, pictures, videos };
        }

        /// <summary>
        /// Non-favourite entries are dropped. Selection is cleared on the caller's own objects
        /// before saving, so reloaded favourites start unselected. The file is overwritten with the
        /// filtered list, and an empty list is saved as an empty list.
        /// </summary>
        public void UpdateFavourites(List<FusionFolder> favs)
        {
            List<FusionFolder> tmp = new List<FusionFolder>();
            foreach (FusionFolder fold in favs)
            {
                if (fold.isFavourite)
                {
                    if (fold.IsSelected)
                    {
                        fold.IsSelected = false;
                    }
                    tmp.Add(fold);
                }
            }
            SerializationHelper.JsonSerializeToFile(tmp, folderPath + filename);
        }

        public List<FusionFolder> LoadFavourites()
        {
            try
            {
                // Any failure while reading, such as a missing or malformed file, falls through to
                // the defaults below.
                return SerializationHelper.JsonDeserializeFromFile<List<FusionFolder>>(folderPath + filename);

            }
            catch (Exception)
            {
                return GetDefaultFavourites();
            }
        }
    }
}
