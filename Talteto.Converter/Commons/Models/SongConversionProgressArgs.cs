using System;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Commons.Models
{
    public class SongConversionProgressArgs : EventArgs
    {
        public SongConversionProgressArgs(Guid id, Song song, double progress)
        {
            Id = id;
            Song = song;
            Progress = progress;
        }

        /// <summary>The conversion's id.</summary>
        public Guid Id { get; }

        public Song Song { get; }

        /// <summary>0 to 100.</summary>
        public double Progress { get; }
    }
}
