namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// The HTTP status and the serialized "meta" and "data" parts of the server's JSON answer.
    /// </summary>
    public class RemoteEndpointResponse
    {
        public RemoteEndpointResponse(int statusCode, string meta, string data)
        {
            StatusCode = statusCode;
            Meta = meta;
            Data = data;
        }

        public int StatusCode { get; }

        public string Meta { get; }

        public string Data { get; }
    }
}
