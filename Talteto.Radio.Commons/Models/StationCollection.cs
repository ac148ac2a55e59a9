using System.Collections.Generic;

namespace Talteto.Radio.Commons.Models
{
    /// <summary>
    /// The station list of the station directory.
    /// </summary>
    public class StationCollection
    {
        public List<Station> Stations { get; set; } = new List<Station>();
    }
}
