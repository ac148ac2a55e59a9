// Stand-in for the sign-in part of the DataHub service (customer sign-in, token check, licences): it never signs anyone in.
using Newtonsoft.Json.Linq;

namespace DataHubServer
{
    /// <summary>
    /// Answers the sign-in calls the agent makes on the same address as the catalogue: every sign-in is
    /// refused as wrong credentials, every token is invalid and no licences are given.
    /// </summary>
    public static class SignIn
    {
        public static JObject Answer(string resource)
        {
            switch (resource)
            {
                case "auth/customer":
                    return Refusal(401, "Wrong credentials");
                case "auth/validate/customer":
                case "customers/me/licenses":
                    return Refusal(401, "Invalid user token");
                default:
                    return null;
            }
        }

        public static JObject Refusal(int code, string message)
        {
            return new JObject
            {
                ["meta"] = new JObject { ["status"] = false, ["error"] = new JObject { ["code"] = code, ["message"] = message, ["customerMessage"] = message } },
                ["data"] = null
            };
        }
    }
}
