/*
 * Shows physical drives, partitions and logical disks. A thread started by the constructor fetches
 * the three lists from AbInfoController and assigns them through SetProperty, so each list stays
 * null until its call returns.
 */
using System.Collections.Generic;
using AbCommons.ViewModels;
using TelriTec;
using TelriTec.Models.Hardware;
using TelriTec.Models.Software;
using AbDefault;
using System.Windows.Threading;
using System.Threading;

namespace PCFresh.ViewModel.ViewModels.Controls.SystemInformationViewModel
{
    public class HardDiskInformationViewModel : BaseViewModel
    {
        private AbInfoController infoController;
        private Dispatcher dispatcher;
        private List<DiskDrive> _drives;
        private List<DiskPartition> _partitions;
        private List<LogicalDisk> _logicalDisks;

        /// <summary>
        /// The dispatcher is captured here, but the worker assigns the list properties directly
        /// from its own thread.
        /// </summary>
        public HardDiskInformationViewModel()
        {
            infoController = new AbInfoController(AbstractApplication.Log);
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(RequestSysteminformation);
            thread.Start();
        }

        /// <summary>
        /// Called in order drives, partitions, logical disks; a slow or failing earlier query holds
        /// back the ones after it.
        /// </summary>
        private void RequestSysteminformation()
        {
            Drives = infoController.getDiskDrives();
            Partitions = infoController.getPartitions();
            LogicalDisks = infoController.getLogicalDisks();
        }
        public List<DiskDrive> Drives
        {
            get { return _drives; }
            set { SetProperty(ref _drives, value); }
        }


        public List<DiskPartition> Partitions
        {
            get { return _partitions; }
            set { SetProperty(ref _partitions, value); }
        }


        public List<LogicalDisk> LogicalDisks
        {
            get { return _logicalDisks; }
            set { SetProperty(ref _logicalDisks, value); }
        }


    }
}
