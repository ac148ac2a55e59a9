using System.Collections.Generic;

namespace Talteto.Radio.Commons.Models
{
    public class StationCountryCollection
    {
        public List<StationCountry> StationCountries { get; set; } = new List<StationCountry>();
    }
}
