using System.Collections.Generic;
using FileFusion.Helper;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.ViewModels;
using FusionLogic.Models;
using Xunit;

namespace FileFusion.Tests
{
    using View = FileFusion.Model.Enum.View;

    // Under Mono only the classes without WPF members load: the view models that read AbstractApplication
    // (an Application) or hold a Visibility are compiled and joined, not run here.
    public class NavigationTests
    {
        [Fact]
        public void CommandsHandTheirNavigationToTheShell()
        {
            var received = new List<KeyValuePair<MediatorToken, object>>();
            foreach (MediatorToken token in new[] { MediatorToken.HideNavigation, MediatorToken.DeselectAllNavigationItems,
                MediatorToken.ChangeView, MediatorToken.RaiseShutdownDialog, MediatorToken.ChangeToLastView })
            {
                Mediator.Instance.Register(token, args => received.Add(new KeyValuePair<MediatorToken, object>(token, args)));
            }

            CommandHelper.OpenSettingsCommand.Execute(null);
            CommandHelper.CloseApplication.Execute(null);
            new TrialExpertSettingsViewModel().GoBackCommand.Execute(null);

            Assert.Equal(new[]
            {
                new KeyValuePair<MediatorToken, object>(MediatorToken.HideNavigation, null),
                new KeyValuePair<MediatorToken, object>(MediatorToken.DeselectAllNavigationItems, null),
                new KeyValuePair<MediatorToken, object>(MediatorToken.ChangeView, View.Settings),
                new KeyValuePair<MediatorToken, object>(MediatorToken.RaiseShutdownDialog, null),
                new KeyValuePair<MediatorToken, object>(MediatorToken.ChangeToLastView, null)
            }, received);
        }

        [Fact]
        public void ExpertSettingsScanWithTheirConfigurationOrGoBack()
        {
            var scanned = new List<object>();
            var back = new List<object>();
            Mediator.Instance.Register(MediatorToken.ChangeToScanView, scanned.Add);
            Mediator.Instance.Register(MediatorToken.ChangeToLastView, back.Add);
            var configuration = new FusionConfiguration(ScanLocation.SelectedFolders, new[] { "/tmp" });
            var viewModel = new ExpertSettingsViewModel(configuration);

            viewModel.ScanCommand.Execute(null);
            viewModel.GoBackCommand.Execute(null);

            Assert.Same(configuration, Assert.Single(scanned));
            Assert.Single(back);
        }
    }
}
