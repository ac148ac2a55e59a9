/*
 * Shows peripheral devices: optical drives, keyboards, printers, pointing devices and monitors. A
 * thread started by the constructor fetches each list from AbInfoController and assigns it through
 * SetProperty, so the lists fill in order and each is null until its query returns.
 */
using AbCommons.ViewModels;
using AbDefault;
using TelriTec;
using TelriTec.Models.Hardware;
using TelriTec.Models.Periphery;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels.Controls.SystemInformationViewModel
{
    public class PeripheryInformationViewModel : BaseViewModel
    {
        private AbInfoController infoController;
        private Dispatcher dispatcher;
        private List<CDROM> _roms;
        private List<Keyboard> _keyboards;
        private List<Printer> _printers;
        private List<PointingDevice> _pointingDevices;

        /// <summary>
        /// Monitor is written out in full because System.Threading, imported here, has its own
        /// Monitor class, and the bare name would be ambiguous.
        /// </summary>
        private List<TelriTec.Models.Periphery.Monitor> _monitors;

        public PeripheryInformationViewModel()
        {
            infoController = new AbInfoController(AbstractApplication.Log);
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(RequestSysteminformation);
            thread.Start();
        }

        /// <summary>
        /// Queries run one after another on the worker thread; a failing query stops the later
        /// ones, which then stay null.
        /// </summary>
        private void RequestSysteminformation()
        {
            Roms = infoController.getCDROM();
            Keyboards = infoController.getKeyboard();
            Printers = infoController.getPrinter();
            PointingDevices = infoController.getPointingDevice();
            Monitors = infoController.getMonitor();
        }

        public List<CDROM> Roms
        {
            get { return _roms; }
            set { SetProperty(ref _roms, value); }
        }

        public List<Keyboard> Keyboards
        {
            get { return _keyboards; }
            set { SetProperty(ref _keyboards, value); }
        }

        public List<Printer> Printers
        {
            get { return _printers; }
            set { SetProperty(ref _printers, value); }
        }

        public List<PointingDevice> PointingDevices
        {
            get { return _pointingDevices; }
            set { SetProperty(ref _pointingDevices, value); }
        }

        public List<TelriTec.Models.Periphery.Monitor> Monitors
        {
            get { return _monitors; }
            set { SetProperty(ref _monitors, value); }
        }
    }
}
