using System;

namespace Talteto.Core.Commons.Models
{
    /// <summary>
    /// A song: one that a station plays now, a recording, or a file of the library.
    /// </summary>
    public class Song
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Artist { get; set; }

        public string Title { get; set; }

        public string FilePath { get; set; }

        public override string ToString() => string.IsNullOrWhiteSpace(Artist) ? Title : $"{Artist} - {Title}";
    }
}
