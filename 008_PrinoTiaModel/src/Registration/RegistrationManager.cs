/*
 * Decides whether an app counts as registered by combining a feature flag, locally stored program
 * registrations, email validation and remote newsletter calls. CheckRegistrationStatus is the main
 * path: it picks an email, returns early on the cheap local checks, then asks the remote service,
 * and may create or update the local ProgramRegistration as a side effect. SendActivationLink and
 * RegisterProgramOffline also write local registrations, and GotRegisteredAlready reads what they
 * leave. Every local lookup here is keyed by AppId and Version.
 */
using AbCommons.Models;
using PrinoTia.Helper;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration
{
    public class RegistrationManager : IRegistrationManager
    {
        /// <summary>
        /// Collaborators injected through the constructor, each guarded against null so later calls
        /// need no null checks.
        /// </summary>
        private IEmailValidationProvider _emailValidationProvider;
        private ITrialCalculationProvider _trialCalculationProvider;
        private ILocalRegistrationService _localRegistrationService;
        private IRemoteRegistrationService _remoteRegistrationService;

        public RegistrationManager(IRemoteRegistrationService remoteRegistrationService, ILocalRegistrationService localRegistrationService, IEmailValidationProvider emailValidationProvider, ITrialCalculationProvider trialCalculationProvider)
        {
            Guard.ThrowIfNull(remoteRegistrationService, nameof(remoteRegistrationService));
            Guard.ThrowIfNull(localRegistrationService, nameof(localRegistrationService));
            Guard.ThrowIfNull(emailValidationProvider, nameof(emailValidationProvider));
            Guard.ThrowIfNull(trialCalculationProvider, nameof(trialCalculationProvider));
            _remoteRegistrationService = remoteRegistrationService;
            _localRegistrationService = localRegistrationService;
            _emailValidationProvider = emailValidationProvider;
            _trialCalculationProvider = trialCalculationProvider;
        }

        /// <summary>
        /// A non-blank email on the passed user wins; otherwise the locally stored email is used.
        /// The result is Registered when the app lacks the LiteRegistration feature or is already
        /// activated locally for the same major version, and Unregistered for an invalid email.
        /// Otherwise it depends on the remote answers.
        /// </summary>
        public async Task<Enums.RegistrationStatus> CheckRegistrationStatus(AppInformation appInformation, CultureInfo currentCultureInfo, CancellationToken cancellationToken, User user = null)
        {
            Guard.ValidateAppInformation(appInformation);
            Guard.ThrowIfNull(currentCultureInfo, nameof(currentCultureInfo));
            Guard.ThrowIfNull(cancellationToken, nameof(cancellationToken));
            var email = string.Empty;

            if (user != null && !string.IsNullOrWhiteSpace(user.Email))
            {
                email = user.Email;
            }
            else
            {
                email = _localRegistrationService.GetLocalUserEmail();
            }

            if (!NeedsRegistration(appInformation))
            {
                return Enums.RegistrationStatus.Registered;
            }

            if (GotRegisteredAlready(appInformation))
            {
                return Enums.RegistrationStatus.Registered;
            }

            if (!_emailValidationProvider.IsEmailValid(email))
            {
                return Enums.RegistrationStatus.Unregistered;
            }

            // ConfigureAwait(true) resumes on the captured context, so the later local-store calls
            // run there too. An Ok answer counts as registration and is persisted as an activated
            // local record.
            var isUserInNewsletterResponse = await _remoteRegistrationService.IsUserInNewsletter(email, appInformation, currentCultureInfo, cancellationToken).ConfigureAwait(true);

            if (isUserInNewsletterResponse.UserInNewsletterStatus == UserInNewsletterStatus.Ok)
            {
                ActivateProgram(appInformation);
                return Enums.RegistrationStatus.Registered;
            }

            // Reached only when the first remote answer was not Ok. If the local store reports
            // this major version as activated, the result is Unregistered. Otherwise the service
            // is asked again and its status picks the branch below.
            if (!_localRegistrationService.IsMajorVersionActivated(appInformation.AppId, appInformation.Version))
            {
                var isActivationLinkSentResponse = await _remoteRegistrationService.IsUserInNewsletter(email, appInformation, currentCultureInfo, cancellationToken).ConfigureAwait(true);

                if (isActivationLinkSentResponse.UserInNewsletterStatus == UserInNewsletterStatus.Ok)
                {
                    // On Ok, the local record is marked activated and its stored version then
                    // decides the result.
                    return CheckExistingProgramRegistrations(appInformation);
                }
                else if (isActivationLinkSentResponse.UserInNewsletterStatus == UserInNewsletterStatus.NotInNewsletter)
                {
                    // On NotInNewsletter, the answer comes purely from the local record's
                    // activation flag.
                    return CheckIfActivationSent(appInformation);
                }
                else
                {
                    // Any other status is reported as a pending activation.
                    return Enums.RegistrationStatus.WaitingForActivation;
                }
            }
            else
            {
                return Enums.RegistrationStatus.Unregistered;
            }
        }

        /// <summary>
        /// Returns Unregistered when no local record exists or it is not activated, and Registered
        /// otherwise; nothing is written.
        /// </summary>
        private Enums.RegistrationStatus CheckIfActivationSent(AppInformation appInformation)
        {
            var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            if (programRegistration == null)
            {
                return Enums.RegistrationStatus.Unregistered;
            }
            else
            {
                if (!programRegistration.IsActivated)
                {
                    return Enums.RegistrationStatus.Unregistered;
                }
                else
                {
                    return Enums.RegistrationStatus.Registered;
                }
            }
        }

        /// <summary>
        /// Upserts the local record for this AppId and Version with IsActivated set to true,
        /// updating an existing record instead of adding a second one.
        /// </summary>
        private void ActivateProgram(AbCommons.Models.AppInformation appInformation)
        {
            var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            if (programRegistration != null)
            {
                programRegistration.IsActivated = true;
                _localRegistrationService.UpdateProgramRegistration(programRegistration);
            }
            else
            {
                var programRegistrationNew = new Models.ProgramRegistration(appInformation);
                programRegistrationNew.IsActivated = true;
                _localRegistrationService.AddProgramRegistration(programRegistrationNew);
            }
        }

        /// <summary>
        /// An existing record is saved as activated before the version check, so it stays activated
        /// even when the result is Unregistered. With no record, an unactivated one is added and
        /// Unregistered is returned.
        /// </summary>
        private Enums.RegistrationStatus CheckExistingProgramRegistrations(AppInformation appInformation)
        {
            var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            if (programRegistration != null)
            {
                programRegistration.IsActivated = true;
                _localRegistrationService.UpdateProgramRegistration(programRegistration);

                switch (CompareAgainstVersion(programRegistration, appInformation))
                {
                    case VersionDifferenceEnums.DifferentMajorVersion:
                        return Enums.RegistrationStatus.Unregistered;

                    case VersionDifferenceEnums.DifferentMinorVersion:
                    case VersionDifferenceEnums.None:
                        return Enums.RegistrationStatus.Registered;
                }
                // Covers any enum value the switch does not list.
                return Enums.RegistrationStatus.Unregistered;
            }
            else
            {
                var newProgramRegistration = new Models.ProgramRegistration(appInformation);
                newProgramRegistration.IsActivated = false;
                _localRegistrationService.AddProgramRegistration(newProgramRegistration);
                return Enums.RegistrationStatus.Unregistered;
            }
        }

        /// <summary>
        /// Compares whole-number parts of the versions. Stored 2.3 against app 2.9 gives |2 - 2| =
        /// 0, which is None; stored 3.1 against app 2.9 gives 1, which is DifferentMajorVersion. A
        /// null registration counts as a major difference.
        /// </summary>
        private VersionDifferenceEnums CompareAgainstVersion(ProgramRegistration currentProgramRegistration, AbCommons.Models.AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));

            if (currentProgramRegistration != null)
            {
                var majorVersionDifference = Math.Abs(Math.Truncate(currentProgramRegistration.ProgramInformation.Version) - Math.Truncate(appInformation.Version));

                if (majorVersionDifference < 1 && majorVersionDifference > 0)
                {
                    return VersionDifferenceEnums.DifferentMinorVersion;
                }
                else if (majorVersionDifference >= 1)
                {
                    return VersionDifferenceEnums.DifferentMajorVersion;
                }
                else
                {
                    return VersionDifferenceEnums.None;
                }
            }

            return VersionDifferenceEnums.DifferentMajorVersion;
        }

        /// <summary>
        /// Registration is required only when the app's LiteRegistration feature is on.
        /// </summary>
        public bool NeedsRegistration(AbCommons.Models.AppInformation appInformation)
        {
            Guard.ValidateAppInformation(appInformation);
            return appInformation.Features.LiteRegistration;
        }

        public bool GotRegisteredAlready(AbCommons.Models.AppInformation appInformation)
        {
            Guard.ValidateAppInformation(appInformation);
            var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            // True only for an activated record whose major version matches; for example, stored
            // 2.4 and running 2.9 both floor to 2.
            return programRegistration != null && programRegistration.IsActivated && Math.Floor(programRegistration.ProgramInformation.Version) == Math.Floor(appInformation.Version);
        }

        public async Task<SendActivationLinkResponse> SendActivationLink(PrinoTia.Model.Models.User user, AbCommons.Models.AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(user, nameof(user));
            Guard.ValidateAppInformation(appInformation);

            var sendActivationLinkResponse = await _remoteRegistrationService.SendActivationLink(user, appInformation, cultureInfo, cancellationToken).ConfigureAwait(true);

            // A new unactivated local record is added only when the server reports Created and
            // none exists yet.
            if (sendActivationLinkResponse.ActivationLinkStatus == ActivationLinkStatus.Created)
            {
                var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);
                if (programRegistration == null)
                {
                    var newProgramRegistration = new PrinoTia.Model.Models.ProgramRegistration(appInformation);
                    newProgramRegistration.IsActivated = false;
                    _localRegistrationService.AddProgramRegistration(newProgramRegistration);
                }
            }

            // Runs whatever the status: the user's email is replaced with the one the server
            // returned before the user is stored locally.
            user.Email = sendActivationLinkResponse.UserEmail;
            _localRegistrationService.AddLocalUser(user);
            return sendActivationLinkResponse;
        }

        public User GetUser()
        {
            return _localRegistrationService.GetLocalUser();
        }

        /// <summary>
        /// Adds an activated record without any remote check or lookup of an existing record.
        /// </summary>
        public void RegisterProgramOffline(AppInformation appInformation)
        {
            var newProgramRegistration = new PrinoTia.Model.Models.ProgramRegistration(appInformation);
            newProgramRegistration.IsActivated = true;
            _localRegistrationService.AddProgramRegistration(newProgramRegistration);
        }

        /// <summary>
        /// Passes the local record for this AppId and Version, which may be null, and the trial
        /// length in days (30 by default) to the trial calculation provider.
        /// </summary>
        public int GetDaysUntilProgramExpires(AppInformation _appInformation, int days = 30)
        {
            return _trialCalculationProvider.GetDaysUntilProgramExpires(_localRegistrationService.GetProgramRegistration(_appInformation.AppId, _appInformation.Version), days);
        }
    }
}
