using AbCommons.Models;
using Newtonsoft.Json.Linq;
using PrinoTia.Helper;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// The registration server's newsletter check and activation link, over its endpoint. The server answers
    /// in "data" with a "status" named like the enum members (and the stored "email" for an activation link).
    /// </summary>
    public class RemoteRegistrationService : IRemoteRegistrationService
    {
        public const string NewsletterRoute = "newsletter";
        public const string ActivationRoute = "activation";

        private readonly IRemoteRegistrationEndpoint _endpoint;

        public RemoteRegistrationService(IRemoteRegistrationEndpoint endpoint)
        {
            Guard.ThrowIfNull(endpoint, nameof(endpoint));
            _endpoint = endpoint;
        }

        public async Task<UserInNewsletterResponse> IsUserInNewsletter(string email, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            var values = ProgramValues(appInformation, cultureInfo);
            values["email"] = email;
            var data = ReadData(await _endpoint.Request(new RemoteEndpointRequest(NewsletterRoute, values), RemoteRequestType.Get).ConfigureAwait(true));
            return new UserInNewsletterResponse(ReadStatus(data, UserInNewsletterStatus.Failed));
        }

        public async Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            var values = ProgramValues(appInformation, cultureInfo);
            values["email"] = user.Email;
            values["first_name"] = user.FirstName;
            values["last_name"] = user.LastName;
            values["ab_user_id"] = user.AbUserId;
            var data = ReadData(await _endpoint.Request(new RemoteEndpointRequest(ActivationRoute, values), RemoteRequestType.Post).ConfigureAwait(true));
            return new SendActivationLinkResponse(ReadStatus(data, ActivationLinkStatus.Failed), (string)data?["email"] ?? user.Email);
        }

        private static Dictionary<string, string> ProgramValues(AppInformation appInformation, CultureInfo cultureInfo)
        {
            return new Dictionary<string, string>
            {
                { "app_id", appInformation.AppId.ToString(CultureInfo.InvariantCulture) },
                { "app_name", appInformation.AppName },
                { "app_version", appInformation.Version.ToString(CultureInfo.InvariantCulture) },
                { "promo_tag", appInformation.PromoTag },
                { "language", cultureInfo?.Name }
            };
        }

        private static JObject ReadData(RemoteEndpointResponse response)
        {
            return response.StatusCode == 200 && !string.IsNullOrEmpty(response.Data) ? JObject.Parse(response.Data) : null;
        }

        private static T ReadStatus<T>(JObject data, T failed) where T : struct
        {
            return Enum.TryParse((string)data?["status"], out T status) && Enum.IsDefined(typeof(T), status) ? status : failed;
        }
    }
}
