/*
 * Holds a snapshot of an app's identity (id, name, numeric version and promo tag), copied from an
 * AppInformation. Newtonsoft.Json can read and write it through the attributed private setters and
 * the private constructor. Equality and hashing are value-based over all four fields, so two
 * separately built or deserialized instances describing the same app build compare equal.
 */
using AbCommons.Models;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace PrinoTia.Model.Models
{
    public class ProgramInformation
    {
        [JsonProperty]
        public int AppId { get; private set; }

        [JsonProperty]
        public string AppName { get; private set; }

        [JsonProperty]
        public double Version { get; private set; }

        [JsonProperty]
        public string PromoTag { get; private set; }

        /// <summary>
        /// Lets Newtonsoft.Json create an empty instance and then fill the private setters marked
        /// with JsonProperty.
        /// </summary>
        [JsonConstructor]
        private ProgramInformation()
        {
        }

        public ProgramInformation(AppInformation appInformation)
        {
            if (appInformation == null)
            {
                throw new ArgumentNullException(nameof(appInformation));
            }

            AppId = appInformation.AppId;
            AppName = appInformation.AppName;
            Version = appInformation.Version;
            PromoTag = appInformation.PromoTag;
        }

        public override string ToString()
        {
            // Invariant culture keeps the decimal separator a dot. For example, Version 2.5,
            // AppName "Tool", AppId 7 and PromoTag "X" give "2.5-Tool-(7)-X". A null tag leaves
            // the string ending in a dash.
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-({2})-{3}", Version, AppName, AppId, PromoTag);
        }

        public override bool Equals(object obj)
        {
            var programInformation = obj as ProgramInformation;

            if (!(programInformation is ProgramInformation))
            {
                return false;
            }

            // Equality compares every field, so instances whose hashes collide stay distinct.
            return AppId == programInformation.AppId
                && string.Equals(AppName, programInformation.AppName, StringComparison.Ordinal)
                && Version.Equals(programInformation.Version)
                && string.Equals(PromoTag, programInformation.PromoTag, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            var hash = 13;

            hash = (hash * 7) + AppId.GetHashCode();

            // Blank or null strings are skipped rather than hashed. Equal instances still agree,
            // because Equals needs identical strings, so both sides skip the same fields.
            if (!(string.IsNullOrWhiteSpace(AppName)))
            {
                hash = (hash * 7) + AppName.GetHashCode();
            }

            hash = (hash * 7) + Version.GetHashCode();

            if (!(string.IsNullOrWhiteSpace(PromoTag)))
            {
                hash = (hash * 7) + PromoTag.GetHashCode();
            }

            return hash;
        }
    }
}
