using AbCommons.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Models;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    public interface IRemoteRegistrationService
    {
        Task<UserInNewsletterResponse> IsUserInNewsletter(string email, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);

        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
    }
}
