/*
 * Holds a release as exposed to callers, built either empty or from a deserialized
 * InternalRelease. The internal constructor copies the scalar fields, turns secondary types and
 * medium ids into lists and wraps each country entry in a ReleaseInfo. Both constructors start
 * ReleaseTracks as an empty list with ReleaseTracksLoaded false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalneLin.SerializationModel;

namespace JalneLin.Model
{
    public class Release
    {
        public Release()
        {
            ReleaseTracksLoaded = false;
            ReleaseTracks = new List<ReleaseTrack>();
        }

        internal Release(InternalRelease internRelease)
        {
            ReleaseTracksLoaded = false;
            ReleaseTracks = new List<ReleaseTrack>();

            // With a null source only ReleaseTracks and ReleaseTracksLoaded are set; every other
            // property, including the lists SecundaryTypes, MediumIds and ReleaseInfos, stays
            // null, as it also does after the parameterless constructor.
            if (internRelease != null)
            {
                Id = internRelease.Id;
                Mid = internRelease.Gid;
                Title = internRelease.Name;
                Asin = internRelease.Asin;
                ArtistName = internRelease.ArtistName;
                PrimaryType = internRelease.PrimaryType;

                // A null array and an empty array both yield an empty list, so after a non-null
                // source these lists are never null.
                if (internRelease.SecondaryTypes != null && internRelease.SecondaryTypes.Length > 0)
                {
                    SecundaryTypes = internRelease.SecondaryTypes.ToList();
                }
                else
                {
                    SecundaryTypes = new List<string>();
                }

                if (internRelease.MediumIds != null && internRelease.MediumIds.Length > 0)
                {
                    MediumIds = new List<string>(internRelease.MediumIds);
                }
                else
                {
                    MediumIds = new List<string>();
                }

                // One ReleaseInfo is added per country entry, in array order; a null entry still
                // adds a ReleaseInfo whose properties are all null.
                ReleaseInfos = new List<ReleaseInfo>();
                if (internRelease.Countries != null && internRelease.Countries.Length > 0)
                {
                    foreach (var country in internRelease.Countries)
                    {
                        ReleaseInfos.Add(new ReleaseInfo(country));
                    }

                }

                Score = internRelease.Score;
            }
        }
    
        public string Id { get; set; }

        public string Mid { get; set; }

        public string Title { get; set; }

        public string ArtistName { get; set; }

        public string Asin { get; set; }

        public List<string> MediumIds { get; set; }

        public double? Score { get; set; }

        public List<ReleaseTrack> ReleaseTracks { get; set; }

        public bool ReleaseTracksLoaded { get; set; }

        public List<ReleaseInfo> ReleaseInfos { get; set; }

        public string PrimaryType { get; set; }

        public List<string> SecundaryTypes { get; set; }

        /// <summary>
        /// Gives "Title - Artist", for example Title "Blue" and ArtistName "Ann" give "Blue - Ann";
        /// with only an artist the text starts with " - ", and with neither it falls back to the
        /// type name.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!String.IsNullOrEmpty(Title))
            {
                sb.Append(Title);
            }

            if (!String.IsNullOrEmpty(ArtistName))
            {
                sb.Append(" - " + ArtistName);
            }

            if (!String.IsNullOrWhiteSpace(sb.ToString()))
            {
                return sb.ToString();
            }

            return base.ToString();
        }
    }
}
