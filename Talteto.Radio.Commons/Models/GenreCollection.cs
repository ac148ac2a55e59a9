using System.Collections.Generic;

namespace Talteto.Radio.Commons.Models
{
    /// <summary>
    /// The genre list of the station directory.
    /// </summary>
    public class GenreCollection
    {
        public List<Genre> Genres { get; set; } = new List<Genre>();
    }
}
