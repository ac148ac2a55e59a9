/*
 * Plain record pairing a name and a registry key string with the time of a first check.
 */
using System;

namespace RecommendationProvider.Model.Autostarts
{
    public class AutostartRunOnceEntry
    {
        public string Name { get; set; }
        public string RegKey { get; set; }
        public DateTime firstCheck { get; set; }
    }
}
