using System;
using System.Collections.Generic;
using System.IO;
using AbApi.Models;
using AbCommons.Models;
using KKCore.Model;
using Newtonsoft.Json.Linq;
using SyncManager.Api;
using SyncManager.Model;
using SyncManager.ViewModel;
using Xunit;

namespace SyncManager.Tests
{
    public class SyncManagerTests : IDisposable
    {
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "SyncManagerTests-" + Guid.NewGuid());

        public SyncManagerTests()
        {
            // Mono takes the local application data folder, where the settings are kept, from XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        [Fact]
        public void Start_TheStateMachineGoesThroughItsStepsInOrderOnly()
        {
            FiniteStateMachine machine = MainViewModel.Instance.FiniteStateMaschiene;
            var entered = new List<BaseState>();
            machine.StateEntered += entered.Add;

            Assert.False(machine.FireEvent(BaseEvent.AppInitialised));
            Assert.True(machine.FireEvent(BaseEvent.StartApp));
            Assert.False(machine.FireEvent(BaseEvent.StartApp));
            Assert.True(machine.FireEvent(BaseEvent.AppInitialised));
            Assert.True(machine.FireEvent(BaseEvent.ExitApp));
            Assert.Equal(new[] { BaseState.Initialising, BaseState.Running, BaseState.Finalising }, entered.ToArray());
        }

        [Fact]
        public void Settings_SavedAtTheEndAndLoadedAtTheNextStart()
        {
            MainViewModel viewModel = MainViewModel.Instance;
            viewModel.AppInformation = new AppInformation { AppName = "SyncManager", CompanyName = "Obrotia" };
            viewModel.Settings.AutoUpdates = false;
            viewModel.Settings.ExpiresInDays = 3;
            viewModel.Finalise();
            Settings saved = viewModel.Settings;

            viewModel.Initialise();

            Assert.NotSame(saved, viewModel.Settings);
            Assert.False(viewModel.Settings.AutoUpdates);
            Assert.Equal(-1, viewModel.Settings.ExpiresInDays);
        }

        [Fact]
        public void UpdateCheck_TheManualDownloadTakesOnlyWebAddresses()
        {
            var handler = new CustomDownloadUpdateManuallyHandler();
            handler.Execute(new AbApiEventData("SyncManager", JObject.Parse("{url: 'file:///setup.exe', version: '2.0'}")));
            Assert.False(handler.Validate());
        }

        [Fact]
        public void Uninstall_GoesOnWhenTheTaskServiceCantBeReached()
        {
            SyncJobsModel.DeleteWindowsTaskService(false);
        }
    }
}
