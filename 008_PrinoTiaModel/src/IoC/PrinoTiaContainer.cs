using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Remote;
using System;
using System.IO;

namespace PrinoTia.IoC
{
    /// <summary>
    /// Builds the registration manager on the library's own services; the facades share one for the default
    /// store. The registration server's address and access token are read from the environment variables
    /// named below.
    /// </summary>
    public static class PrinoTiaContainer
    {
        public const string RegistrationUrlSetting = "PRINOTIA_REGISTRATION_URL";
        public const string RegistrationTokenSetting = "PRINOTIA_REGISTRATION_TOKEN";
        public const string DefaultRegistrationUrl = "https://registration.example/api/";
        public const string DefaultRegistrationToken = "prinotia-dotnet";

        private static readonly Lazy<IRegistrationManager> _registrationManager =
            new Lazy<IRegistrationManager>(() => CreateRegistrationManager(DefaultStorePath));

        public static IRegistrationManager RegistrationManager => _registrationManager.Value;

        /// <summary>
        /// The user's registrations, shared by all programs of this machine account.
        /// </summary>
        public static string DefaultStorePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrinoTia", "Registrations.json");

        public static IRegistrationManager CreateRegistrationManager(string storePath)
        {
            var endpoint = new RemoteRegistrationEndpoint(Setting(RegistrationUrlSetting, DefaultRegistrationUrl), Setting(RegistrationTokenSetting, DefaultRegistrationToken));
            return new RegistrationManager(new RemoteRegistrationService(endpoint), new LocalRegistrationService(storePath),
                new EmailValidationProvider(), new TrialCalculationProvider());
        }

        private static string Setting(string name, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
