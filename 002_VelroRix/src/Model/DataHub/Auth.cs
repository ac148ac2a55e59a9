/*
 * Holds a sign-in result that RestSharp fills from JSON: a user token, customer id and the
 * customer's first and last names.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    public class Auth {

        [DeserializeAs(Name = "userToken")] public string UserToken { get; set; }

        [DeserializeAs(Name = "customerId")] public string CustomerId { get; set; }

        [DeserializeAs(Name = "firstName")] public string FirstName { get; set; }

        [DeserializeAs(Name = "lastName")] public string LastName { get; set; }

    }
}
