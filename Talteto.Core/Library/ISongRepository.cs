using System.Collections.Generic;
using Talteto.Core.Commons.Models;

namespace Talteto.Core.Library
{
    /// <summary>
    /// The songs of a library folder.
    /// </summary>
    public interface ISongRepository
    {
        /// <summary>The songs in the folder and its subfolders whose files end in one of the extensions (".mp3").</summary>
        List<Song> GetSongs(string folder, IEnumerable<string> extensions);
    }
}
