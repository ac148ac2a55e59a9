using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Commons.Naming
{
    /// <summary>
    /// How converted songs are named, by its features. Characters that Windows does not allow in file names
    /// become "_", on every system.
    /// </summary>
    public class NamingScheme
    {
        private static readonly Regex Featuring = new Regex(@"\s+(feat\.|ft\.|featuring)\s+(.+)$", RegexOptions.IgnoreCase);

        public NamingScheme(int id, string name, List<NamingFeaturesFlags> features)
        {
            Id = id;
            Name = name;
            Features = features ?? new List<NamingFeaturesFlags>();
        }

        public int Id { get; }

        public string Name { get; }

        public List<NamingFeaturesFlags> Features { get; }

        /// <summary>
        /// The file name without extension.
        /// </summary>
        public string GetFileName(Song song)
        {
            var artist = (song.Artist ?? string.Empty).Trim();
            var title = (song.Title ?? string.Empty).Trim();
            if (Features.Contains(NamingFeaturesFlags.MoveArtistBehindTitle))
            {
                var match = Featuring.Match(artist);
                if (match.Success)
                {
                    artist = artist.Substring(0, match.Index);
                    title = $"{title} (feat. {match.Groups[2].Value})";
                }
            }
            var name = artist.Length == 0 ? title
                : title.Length == 0 ? artist
                : Features.Contains(NamingFeaturesFlags.ArtistBeforeTitle) ? $"{artist} - {title}" : $"{title} - {artist}";
            var invalid = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return name.Length == 0 ? Guid.NewGuid().ToString() : name;
        }
    }
}
