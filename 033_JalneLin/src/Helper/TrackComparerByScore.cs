/*
 * Orders Track objects for sorting by Score, then by Sources, and finally by an ordinal comparison
 * of artist name joined to title. A null track sorts below any non-null track, and a missing score
 * or source count sorts below a present one, so ascending order puts the best matches last.
 */
using System;
using System.Collections.Generic;
using JalneLin.Model;

namespace JalneLin.Helper
{
    public class TrackComparerByScore : IComparer<Track>
    {
        #region Implementation of IComparer<in Track>

        public Int32 Compare(Track x, Track y)
        {
            if(x == null && y==null)
            {
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            if (x == null)
            {
                return -1;
            }

            // A track with a score ranks above one without; only when both scores are present and
            // equal, or both absent, does the comparison fall through to Sources.
            if (x.Score.HasValue && !y.Score.HasValue)
            {
                return 1;
            }

            if (!x.Score.HasValue && y.Score.HasValue)
            {
                return -1;
            }

            if (x.Score.HasValue && y.Score.HasValue)
            {
                if (x.Score.Value > y.Score.Value)
                {
                    return 1;
                }

                if (x.Score.Value < y.Score.Value)
                {
                    return -1;
                }
            }

            if (x.Sources.HasValue && !y.Sources.HasValue)
            {
                return 1;
            }

            if (!x.Sources.HasValue && y.Sources.HasValue)
            {
                return -1;
            }

            if (x.Sources.HasValue && y.Sources.HasValue)
            {
                if (x.Sources.Value > y.Sources.Value)
                {
                    return 1;
                }

                if (x.Sources.Value < y.Sources.Value)
                {
                    return -1;
                }
            }

            // This is the final tie-break and uses plain concatenation, so artist "AB" with title
            // "C" and artist "A" with title "BC" both give "ABC" and compare equal (0).
            return String.Compare(x.ArtistName + x.Title, y.ArtistName + y.Title, StringComparison.Ordinal);
        }

        #endregion
    }
}
