/*
 * Carries one release date and country pair, copied field by field from a deserialized Country;
 * the date parts are nullable ints, and a null Country, like the parameterless constructor, leaves
 * every property null.
 */
using System;
using JalneLin.SerializationModel;

namespace JalneLin.Model
{
    public class ReleaseInfo
    {
        public ReleaseInfo()
        {

        }

        internal ReleaseInfo(Country country)
        {
            if (country != null)
            {
                Year = country.Year;
                Month = country.Month;
                Day = country.Day;
                CountryName = country.Name;
                CountryCode = country.Code;
            }
        }

        public Int32? Year { get; set; }

        public Int32? Month { get; set; }

        public Int32? Day { get; set; }

        public string CountryName { get; set; }

        public string CountryCode { get; set; }
    }
}
