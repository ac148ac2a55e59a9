using System.Collections.Generic;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class RemoteEndpointRequest
    {
        public RemoteEndpointRequest(string route, Dictionary<string, string> values)
        {
            Route = route;
            Values = values;
        }

        public string Route { get; }

        public Dictionary<string, string> Values { get; }
    }
}
