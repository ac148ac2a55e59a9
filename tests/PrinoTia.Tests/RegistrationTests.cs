using AbCommons.Models;
using Newtonsoft.Json.Linq;
using PrinoTia.IoC;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Server = RegistrationServer.RegistrationServer;

namespace PrinoTia.Tests
{
    public class RegistrationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PrinoTiaTests-" + Guid.NewGuid());
        private readonly Server _server = new Server();
        private readonly IRegistrationManager _manager;

        public RegistrationTests()
        {
            Environment.SetEnvironmentVariable(PrinoTiaContainer.RegistrationUrlSetting, _server.Url);
            _manager = PrinoTiaContainer.CreateRegistrationManager(StorePath);
        }

        private string StorePath => Path.Combine(_folder, "Registrations.json");

        public void Dispose()
        {
            _server.Dispose();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private static AppInformation App(double version, bool liteRegistration = true)
        {
            return new AppInformation { AppId = 7, AppName = "Tool", Version = version, Features = { LiteRegistration = liteRegistration } };
        }

        private Task<RegistrationStatus> Check(AppInformation app, User user = null)
        {
            return _manager.CheckRegistrationStatus(app, new CultureInfo("en-US"), CancellationToken.None, user);
        }

        [Fact]
        public async Task Status_OnlyProgramsWithoutLiteRegistrationPassWhileTheServerKnowsNoOne()
        {
            Assert.Equal(RegistrationStatus.Registered, await Check(App(2.1, liteRegistration: false)));
            Assert.Equal(RegistrationStatus.Unregistered, await Check(App(2.1)));
            Assert.Equal(RegistrationStatus.Unregistered, await Check(App(2.1), new User { Email = "someone@example.org" }));
            Assert.False(_manager.GotRegisteredAlready(App(2.1)));
        }

        [Fact]
        public async Task SendActivationLink_StoresTheUserAndAPendingRecordThatNeverRegisters()
        {
            var response = await _manager.SendActivationLink(new User { Email = " someone@example.org " }, App(2.1), new CultureInfo("de-DE"), CancellationToken.None);

            Assert.Equal(ActivationLinkStatus.Created, response.ActivationLinkStatus);
            Assert.Equal("someone@example.org", _manager.GetUser().Email);
            Assert.Equal(RegistrationStatus.Unregistered, await Check(App(2.1)));
            Assert.False(_manager.GotRegisteredAlready(App(2.1)));
        }

        [Fact]
        public async Task RegisterProgramOffline_ActivatesTheMajorVersionOnly()
        {
            _manager.RegisterProgramOffline(App(2.1));

            Assert.True(_manager.GotRegisteredAlready(App(2.7)));
            Assert.Equal(RegistrationStatus.Registered, await Check(App(2.7)));
            Assert.False(_manager.GotRegisteredAlready(App(3.0)));
            Assert.Equal(RegistrationStatus.Unregistered, await Check(App(3.0), new User { Email = "someone@example.org" }));
        }

        [Fact]
        public void TrialDaysLeft_CountFromTheFirstRecordAndNoNewRecordRestartsThem()
        {
            Assert.Equal(30, _manager.GetDaysUntilProgramExpires(App(2.1)));

            new LocalRegistrationService(StorePath).AddProgramRegistration(new ProgramRegistration(App(2.1)) { FirstLaunchDateTime = DateTime.Now.AddDays(-10) });
            Assert.Equal(20, _manager.GetDaysUntilProgramExpires(App(2.1)));
            Assert.Equal(-5, _manager.GetDaysUntilProgramExpires(App(2.1), 5));

            _manager.RegisterProgramOffline(App(2.7));
            Assert.Equal(20, _manager.GetDaysUntilProgramExpires(App(2.7)));
        }

        [Fact]
        public async Task Request_SendsTokenAndValuesAndSplitsMetaAndData()
        {
            var request = new RemoteEndpointRequest(RemoteRegistrationService.NewsletterRoute, new Dictionary<string, string> { { "email", "someone@example.org" } });

            var response = await new RemoteRegistrationEndpoint(_server.Url, Server.DefaultToken).Request(request, RemoteRequestType.Get);
            Assert.Equal(200, response.StatusCode);
            Assert.Equal("NotInNewsletter", (string)JObject.Parse(response.Data)["status"]);
            Assert.Equal("someone@example.org", (string)JObject.Parse(response.Data)["email"]);
            Assert.Equal("newsletter", (string)JObject.Parse(response.Meta)["route"]);

            var refused = await new RemoteRegistrationEndpoint(_server.Url, "other-token").Request(request, RemoteRequestType.Get);
            Assert.Equal(401, refused.StatusCode);
            Assert.Equal(string.Empty, refused.Data);
        }
    }
}
