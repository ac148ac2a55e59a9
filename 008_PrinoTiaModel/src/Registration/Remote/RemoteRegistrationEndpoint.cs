/*
 * Sends one HTTP request to the registration backend with RestSharp and splits the JSON reply into
 * its meta and data sections. The host and access token fixed at construction are reused for every
 * request. The route, verb and parameter values come from the RemoteEndpointRequest.
 */
using AbCommons;
using PrinoTia.Helper;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote
{
    public class RemoteRegistrationEndpoint : IRemoteRegistrationEndpoint
    {
        public string _host;
        public string _token;

        public RemoteRegistrationEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));
            _host = host;
            _token = token;
        }

        public async Task<RemoteEndpointResponse> Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request, nameof(request));
            // Post and Get map to the matching RestSharp verbs; any other request type leaves the
            // enum's default value.
            var httpVerb = new Method();

            switch (remoteRequestType)
            {
                case RemoteRequestType.Post:
                    httpVerb = Method.POST;
                    break;

                case RemoteRequestType.Get:
                    httpVerb = Method.GET;
                    break;
            }

            var client = new RestClient(_host);

            var restRequest = new RestRequest(request.Route, httpVerb);
            // The token travels as an access_token query parameter, and two headers identify the
            // client library version and platform.
            restRequest.AddParameter("access_token", _token, ParameterType.QueryString);
            restRequest.AddHeader("x-abs-abcore-version", AbCoreInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-abcore-type", "dotnet");

            if (request.Values != null)
            {
                foreach (var item in request.Values)
                {
                    // GetOrPost values go into the query string for GET and into the form body for
                    // POST.
                    restRequest.AddParameter(item.Key, item.Value, ParameterType.GetOrPost);
                }
            }

            var cancellationTokenSource = new CancellationTokenSource();
            var response = await client.ExecuteTaskAsync(restRequest, cancellationTokenSource.Token).ConfigureAwait(true);
            // JObject.Parse throws when the body is not a JSON object. The meta and data sections
            // are each serialized back to a JSON string.
            dynamic jsonObject = JObject.Parse(response.Content);
            string meta = JsonConvert.SerializeObject(jsonObject.meta);
            string data = JsonConvert.SerializeObject(jsonObject.data);

            // An empty array in either section is replaced by an empty string.
            if (string.Equals(meta, "{[]}") || string.Equals(meta, "[]"))
            {
                meta = string.Empty;
            }

            if (string.Equals(data, "{[]}") || string.Equals(data, "[]"))
            {
                data = string.Empty;
            }

            // The HTTP status code is passed on as its integer value, for example 200 for OK.
            var remoteEndpointResponse = new RemoteEndpointResponse(Convert.ToInt32(response.StatusCode), meta, data);

            return remoteEndpointResponse;
        }
    }
}
