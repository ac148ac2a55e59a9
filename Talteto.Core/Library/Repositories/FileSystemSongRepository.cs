using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talteto.Core.Commons.Models;

namespace Talteto.Core.Library.Repositories
{
    /// <summary>
    /// Reads the songs from the files of a folder: artist and title from the file's tags, else from its name
    /// ("Artist - Title"), newest file first.
    /// </summary>
    public class FileSystemSongRepository : ISongRepository
    {
        public List<Song> GetSongs(string folder, IEnumerable<string> extensions)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return new List<Song>();
            }
            var wanted = new HashSet<string>(extensions, StringComparer.OrdinalIgnoreCase);
            return new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories)
                .Where(file => wanted.Contains(file.Extension))
                .OrderByDescending(file => file.LastWriteTimeUtc)
                .Select(file => ReadSong(file.FullName))
                .ToList();
        }

        private static Song ReadSong(string path)
        {
            var song = new Song { FilePath = path };
            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    song.Artist = file.Tag.FirstPerformer;
                    song.Title = file.Tag.Title;
                }
            }
            catch (Exception)
            {
                // No readable tags: the name tells.
            }
            if (string.IsNullOrWhiteSpace(song.Title))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                var separator = name.IndexOf(" - ", StringComparison.Ordinal);
                song.Artist = separator < 0 ? null : name.Substring(0, separator);
                song.Title = separator < 0 ? name : name.Substring(separator + 3);
            }
            return song;
        }
    }
}
