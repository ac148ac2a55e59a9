using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Xunit;
using Server = UpdateApiServer.UpdateApiServer;

namespace AbApi.Tests
{
    public class AbApiCallTests : IDisposable
    {
        private const string UpdateUrl = "http://127.0.0.1/downloads/tool-2.5.zip";
        private readonly Server _server = new Server(0, "tool=2.5=" + UpdateUrl);
        private readonly RecordingHandler _update = new RecordingHandler();
        private readonly RecordingHandler _manual = new RecordingHandler();
        private readonly RecordingHandler _finish = new RecordingHandler();

        public AbApiCallTests()
        {
            Environment.SetEnvironmentVariable(AbApiCall.UrlSetting, _server.Url);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private class RecordingHandler : AbApiEventHandler
        {
            public string Url, Version;
            public bool Prepared, Executed;

            public override void Prepare()
            {
                Prepared = true;
                Url = (string)Data.Data["url"];
                Version = (string)Data.Data["version"];
            }

            public override bool Validate() => Url != null;

            public override void ExecuteInternal() => Executed = true;
        }

        private Task Call(string version, bool updatesDisabled = false)
        {
            return new AbApiCall(null, updatesDisabled)
            {
                Settings = new AbApiRequestSettings(new NameValueCollection { { "appname", "Tool" }, { "appversion", version } }, "user-id", "someone@example.org"),
                ResponseExecution = new AbApiResponseExecution(new Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    { ApiEventHandler.DownloadUpdate, _update },
                    { ApiEventHandler.DownloadUpdateManually, _manual },
                    { ApiEventHandler.FinishApiEventHandler, _finish }
                })
            }.Call();
        }

        [Fact]
        public async Task UpdateCheck_RunsTheAnsweredEventsHandlerThenTheFinishHandler()
        {
            await Call("2.0");

            Assert.True(_update.Executed);
            Assert.Equal(UpdateUrl, _update.Url);
            Assert.Equal("2.5", _update.Version);
            Assert.False(_manual.Executed);
            Assert.True(_finish.Executed);
        }

        [Fact]
        public async Task UpdateCheck_SwitchedOffOrUpToDateRunsNoUpdate()
        {
            await Call("2.0", updatesDisabled: true);
            Assert.False(_finish.Prepared);

            await Call("2.5");
            Assert.True(_finish.Prepared);
            Assert.False(_finish.Executed);
            Assert.False(_update.Executed);
        }
    }
}
