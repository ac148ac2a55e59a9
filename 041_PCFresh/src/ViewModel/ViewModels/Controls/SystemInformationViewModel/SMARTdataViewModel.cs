/*
 * Wraps one DiskDrive, given at construction, so a view can bind to its SMART data through the
 * Drive property.
 */
using AbCommons.ViewModels;
using TelriTec.Models.Hardware;

namespace PCFresh.ViewModel.ViewModels.Controls.SystemInformationViewModel
{
    public class SMARTdataViewModel : BaseViewModel
    {
        private DiskDrive _drive;
        public DiskDrive Drive
        {
            get { return _drive; }
            set { SetProperty(ref _drive, value, "Drive"); }
        }

        public SMARTdataViewModel(DiskDrive drive)
        {
            Drive = drive;
        }

    }
}
