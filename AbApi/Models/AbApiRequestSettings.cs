using System.Collections.Specialized;

namespace AbApi.Models
{
    /// <summary>
    /// The values an API call sends: the program's parameters, the user, and custom settings.
    /// </summary>
    public class AbApiRequestSettings
    {
        private readonly NameValueCollection _callParameters;
        private readonly NameValueCollection _customSettings = new NameValueCollection();

        public AbApiRequestSettings(NameValueCollection callParameters, string userId, string email)
        {
            _callParameters = callParameters ?? new NameValueCollection();
            UserId = userId;
            Email = email;
        }

        public string UserId { get; }

        public string Email { get; }

        public bool IsDebugCall { get; set; }

        public void AddCustomRequestSetting(string name, bool value)
        {
            _customSettings[name] = value ? "1" : "0";
        }

        public NameValueCollection GetRequestParameters()
        {
            var parameters = new NameValueCollection(_callParameters)
            {
                ["userid"] = UserId,
                ["email"] = Email,
                ["debug"] = IsDebugCall ? "1" : "0"
            };
            parameters.Add(_customSettings);
            return parameters;
        }
    }
}
