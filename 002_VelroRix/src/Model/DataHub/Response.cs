/*
 * Models API replies as a meta block plus a data payload. Meta reports a status flag, item count
 * and paging, and carries an Error with a code, a message and a customer-facing message.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    public class Error {

        [DeserializeAs(Name = "code")] public int Code { get; set; }

        [DeserializeAs(Name = "message")] public string Message { get; set; }

        [DeserializeAs(Name = "customerMessage")] public string CustomerMessage { get; set; }

    }

    /// <summary>
    /// Typed form, in which Data is bound to whatever type the caller picks as T.
    /// </summary>
    public class Response<T> {
        [DeserializeAs(Name = "meta")] public Meta Meta { get; set; }

        [DeserializeAs(Name = "data")] public T Data { get; set; }
    }

    /// <summary>
    /// Same shape with Data left as object, for use when no payload type is given.
    /// </summary>
    public class Response {
        [DeserializeAs(Name = "meta")] public Meta Meta { get; set; }

        [DeserializeAs(Name = "data")] public object Data { get; set; }
    }

    public class Meta {

        [DeserializeAs(Name = "status")] public bool Status { get; set; }

        [DeserializeAs(Name = "count")] public int Count { get; set; }

        [DeserializeAs(Name = "page")] public int Page { get; set; }

        [DeserializeAs(Name = "perPage")] public int PerPage { get; set; }

        [DeserializeAs(Name = "error")] public Error Error { get; set; }

    }
}
