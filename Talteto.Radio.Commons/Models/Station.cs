using System;
using System.Collections.Generic;

namespace Talteto.Radio.Commons.Models
{
    /// <summary>
    /// A radio station of the station directory, or one the user added. Its genres are given by their ids; an
    /// empty country code means the station belongs to no country.
    /// </summary>
    public class Station
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string StreamUrl { get; set; }

        public List<Guid> GenreIds { get; set; } = new List<Guid>();

        public string CountryCode { get; set; }

        /// <summary>The artist the station plays now, as the directory last reported it.</summary>
        public string CurrentArtist { get; set; }

        public string CurrentTitle { get; set; }
    }
}
