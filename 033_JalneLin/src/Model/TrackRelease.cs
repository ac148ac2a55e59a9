/*
 * Describes a release as seen from one track: the release's own fields copied from InternalRelease
 * plus the track's Position, Duration and MediumId on it, which the caller passes in separately.
 * Secondary types and medium ids are turned into lists, and each country entry into a ReleaseInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneLin.SerializationModel;

namespace JalneLin.Model
{
    public class TrackRelease
    {
        public TrackRelease()
        {
            
        }

        internal TrackRelease(InternalRelease internRelease, Int32? position, string mediumId, Int32? length)
        {
            // With a null release nothing is set, not even the track-specific position, medium id
            // and duration passed alongside it, and every list property stays null.
            if (internRelease != null)
            {
                Id = internRelease.Id;
                Mid = internRelease.Gid;
                Title = internRelease.Name;
                Asin = internRelease.Asin;
                ArtistName = internRelease.ArtistName;
                Position = position;
                Duration = length;
                MediumId = mediumId;

                PrimaryType = internRelease.PrimaryType;

                // Null and empty arrays both give an empty list, so a non-null source never leaves
                // SecundaryTypes or MediumIds null.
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
                    MediumIds = internRelease.MediumIds.ToList();
                }
                else
                {
                    MediumIds = new List<string>();
                }

                ReleaseInfos = new List<ReleaseInfo>();
                if (internRelease.Countries != null && internRelease.Countries.Length > 0)
                {
                    foreach (var country in internRelease.Countries)
                    {
                        ReleaseInfos.Add(new ReleaseInfo(country));
                    }
                }
            }
        }

        public string Id { get; set; }

        public string Mid { get; set; }

        public string Title { get; set; }

        public string ArtistName { get; set; }

        public Int32? Position { get; set; }

        public string Asin { get; set; }

        public Int32? Duration { get; set; }

        public List<string> MediumIds { get; set; }

        public string MediumId { get; set; }

        public string PrimaryType { get; set; }

        public List<string> SecundaryTypes { get; set; }

        public List<ReleaseInfo> ReleaseInfos { get; set; }

        /// <summary>
        /// Returns only the release title, or the type name when the title is null or empty; unlike
        /// Release.ToString the artist name is not included.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Title))
            {
                return Title;
            }

            return base.ToString();
        }
    }
}
