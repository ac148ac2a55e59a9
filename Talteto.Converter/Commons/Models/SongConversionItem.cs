using System;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Commons.Models
{
    /// <summary>
    /// One conversion of the queue: its id and the song (after the conversion, the converted file's).
    /// </summary>
    public class SongConversionItem
    {
        public SongConversionItem(Guid id, Song song)
        {
            Id = id;
            Song = song;
        }

        public Guid Id { get; }

        public Song Song { get; }
    }
}
