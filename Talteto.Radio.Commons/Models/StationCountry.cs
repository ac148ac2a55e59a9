namespace Talteto.Radio.Commons.Models
{
    /// <summary>
    /// A country the stations can be filtered by; the entry with an empty code stands for all countries. Two
    /// entries with the same code are equal, so a country kept in the settings matches the one loaded anew.
    /// </summary>
    public class StationCountry
    {
        public string CountryCode { get; set; }

        public string CountryDisplayName { get; set; }

        public override bool Equals(object obj)
        {
            return obj is StationCountry other && string.Equals(CountryCode ?? string.Empty, other.CountryCode ?? string.Empty,
                System.StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (CountryCode ?? string.Empty).ToLowerInvariant().GetHashCode();
        }

        public override string ToString() => CountryDisplayName;
    }
}
