using AbCommons.Models;
using PrinoTia.IoC;
using PrinoTia.Model.Enums;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.ViewModel
{
    public static class RegistrationHelper
    {
        /// <summary>
        /// True when the program may start: it needs no registration, or it is registered.
        /// </summary>
        public static async Task<bool> RegisterProgram(AppInformation appInformation, CultureInfo cultureInfo)
        {
            var status = await PrinoTiaContainer.RegistrationManager.CheckRegistrationStatus(appInformation, cultureInfo, CancellationToken.None).ConfigureAwait(true);
            return status == RegistrationStatus.Registered;
        }
    }
}
