/*
 * Passes a StatusHandler's Begin, Update and Finnish events on to a JobView as a percentage and a
 * remaining-count text, and closes the RestoreModel when the restore finishes. View and
 * RestoreModel are set after construction, and events that arrive while View is null are ignored.
 */
using System;
using System.Linq;
using Backup.Api;
using Backup.View.Controls;
using Backup.ViewModel;
using Backup.Model.Vo;

namespace Backup.ViewModel
{
    public class RestoreProgressModel
    {
        public JobView View { get; set; }
        public RestoreModel RestoreModel { get; set; }
        private readonly StatusHandler _statusHandler;

        public RestoreProgressModel(StatusHandler statusHandler)
        {
            _statusHandler = statusHandler;
            _statusHandler.Begin += new StatusHandler.StatusEventHandler(BeginStatusHandler);
            _statusHandler.Update += new StatusHandler.StatusEventHandler(UpdateStatusHandler);
            _statusHandler.Finnish += new StatusHandler.StatusEventHandler(FinishStatusHandler);
        }
        private void Update(double value, double count)
        {
            // Max stops a zero count from dividing by zero. For example, value 3 of count 12 gives
            // 25, and the text "9 " followed by the localized remaining word.
            View.Progress = value / Math.Max(1, count) * 100;
            View.ProgressString = (count - value) + " " +App.CurrentLanguage.RestoreProgressRemaining;
        }
        #region Events

        private void BeginStatusHandler(StatusHandler sender, double value, double count)
        {
            if (View == null) return;
            View.SetProgressMode(true);
            Update(value, count);
        }

        private void UpdateStatusHandler(StatusHandler sender, double value, double count)
        {
            if (View == null) return;
            Update(value, count);
        }

        private void FinishStatusHandler(StatusHandler sender, double value, double count)
        {
            if (View == null) return;
            View.SetProgressMode(false);
            View.Progress = 0;
            View.ShowSuccess();
            // The view is updated before the backup is closed. A failure while closing is only
            // written to the console as its inner exception.
            if (RestoreModel == null) return;
            try
            {
                RestoreModel.CloseBackup();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        #endregion
    }
}
