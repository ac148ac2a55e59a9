using System;
using System.Collections.Generic;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbMft.FileSystemScanner;
using FileFusion.Helper;
using FileFusion.Model.Mediator;
using FileFusion.View.Controls;
using FusionLogic;
using FusionLogic.AsyncWorker;
using FusionLogic.Models;

namespace FileFusion.ViewModel.ViewModels
{
    /// <summary>
    /// View model of the scan screen: scans the configured sources for duplicates, merges them into hard links and
    /// hands the analytics on to the report. The trial merges a quarter of the possible savings, records the run as
    /// version restriction and shows the trial-expired screen instead.
    /// </summary>
    public class DeduplicationViewModel : BaseViewModel
    {
        private readonly IMediator mediator = Mediator.Instance;
        private readonly FusionConfiguration configuration;
        private DuplicateScanWrapper scanWrapper;
        private AsyncReplaceWorker replaceWorker;
        private DateTime phaseStart;

        private Analytics _analytics;
        public Analytics Analytics
        {
            get => _analytics;
            set => SetProperty(ref _analytics, value);
        }

        private int _progress;
        public int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        private bool _isReplacing;
        public bool IsReplacing
        {
            get => _isReplacing;
            set => SetProperty(ref _isReplacing, value);
        }

        /// <summary>
        /// Set by the view before the scan starts; stopped when the run ends.
        /// </summary>
        public PulsateCircleAnimation PulsateAnimation { get; set; }

        public ICommand ExecuteScanProcessCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public DeduplicationViewModel(FusionConfiguration configuration)
        {
            this.configuration = configuration;
            ExecuteScanProcessCommand = new RelayCommand(ExecuteScanProcess);
            CancelCommand = new RelayCommand(Cancel);
        }

        private void ExecuteScanProcess(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.LockNavigation);
            phaseStart = DateTime.Now;
            scanWrapper = new DuplicateScanWrapper(AbstractApplication.Log) { Configuration = configuration };
            scanWrapper.ProgressUpdateEvent = UpdateProgress;
            scanWrapper.ProcessCancelEvent = ScanCanceled;
            scanWrapper.DuplicateScanFinishedEvent = ReplaceDuplicates;
            scanWrapper.ScanForDuplicates();
        }

        private void Cancel(object obj)
        {
            if (replaceWorker != null)
            {
                replaceWorker.Cancel();
            }
            else
            {
                scanWrapper?.CancelScan();
            }
        }

        private void UpdateProgress(int progress, Analytics analytics)
        {
            Progress = progress;
            Analytics = analytics;
        }

        private void ScanCanceled(Analytics analytics)
        {
            analytics.ScanTime = DateTime.Now - phaseStart;
            analytics.TotalTime = analytics.ScanTime;
            Finish(MediatorToken.ChangeToReportView, analytics);
        }

        private void ReplaceDuplicates(Dictionary<FileEntry, List<FileEntry>> duplicates, Analytics analytics)
        {
            analytics.ScanTime = DateTime.Now - phaseStart;
            phaseStart = DateTime.Now;
            Analytics = analytics;
            Progress = 0;
            IsReplacing = true;

            replaceWorker = new AsyncReplaceWorker(duplicates, analytics, configuration, AbstractApplication.AppInformation, AbstractApplication.Log)
            {
                IsTrial = !App.Settings.CBActivated
            };
            replaceWorker.ReplaceDuplicatesUpdateEvent = UpdateProgress;
            replaceWorker.CancelReplaceEvent = a => AbstractApplication.Log.Info("Replacement canceled by the user");
            replaceWorker.ReplaceDuplicatesFinishedEvent = ReplacementFinished;
            replaceWorker.Execute();
        }

        private void ReplacementFinished(Analytics analytics)
        {
            analytics.ReplaceTime = DateTime.Now - phaseStart;
            analytics.TotalTime = analytics.ScanTime + analytics.ReplaceTime;
            if (replaceWorker.IsTrial && analytics.TotalDuplicates > 0)
            {
                new VersionRestrictionHelper().SaveVesionRestriction(analytics);
                Finish(MediatorToken.ChangeToTrialExpiredView, analytics);
            }
            else
            {
                Finish(MediatorToken.ChangeToReportView, analytics);
            }
        }

        private void Finish(MediatorToken nextView, Analytics analytics)
        {
            PulsateAnimation?.StopPulsating();
            mediator.NotifyColleagues(MediatorToken.TriggerScanCompleteAnimation);
            mediator.NotifyColleagues(MediatorToken.UnlockNavigation);
            mediator.NotifyColleagues(nextView, analytics);
        }
    }
}
