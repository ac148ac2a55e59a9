using AbCommons.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Models;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Interfaces
{
    public interface IRegistrationManager
    {
        Task<Enums.RegistrationStatus> CheckRegistrationStatus(AppInformation appInformation, CultureInfo currentCultureInfo, CancellationToken cancellationToken, User user = null);

        bool NeedsRegistration(AppInformation appInformation);

        bool GotRegisteredAlready(AppInformation appInformation);

        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);

        User GetUser();

        void RegisterProgramOffline(AppInformation appInformation);

        int GetDaysUntilProgramExpires(AppInformation appInformation, int days = 30);
    }
}
