/*
 * Holds hardware and peripheral details of the machine as bindable properties. Some are single
 * objects and the rest are lists, and every setter goes through SetProperty under the property's
 * own name. The constructor creates an info controller, captures the current dispatcher and then
 * starts a thread on RequestSysteminformation. Each property is null until something assigns it,
 * so views bound here must tolerate null values.
 */
using TelriTec;
using TelriTec.Models.Hardware;
using TelriTec.Models.Periphery;
using TelriTec.Models.Software;
using AbCommons.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using AbDefault;
using Monitor = TelriTec.Models.Periphery.Monitor;

namespace PCFresh.ViewModel.ViewModels
{
    public class SysteminformationViewModel : BaseViewModel
    {
        private AbInfoController infoController;
        /// <summary>
        /// Dispatcher of the thread that constructed this view model, captured before the worker
        /// thread starts.
        /// </summary>
        private Dispatcher dispatcher;

        private List<DiskDrive> _drives;
        private List<DiskPartition> _partitions;
        private List<LogicalDisk> _logicalDisks;
        private Motherboard _motherboard;
        private Battery _battery;
        private List<Memory> _memorySticks;
        private List<Processor> _processors;
        private List<GraphicController> _graphics;
        private SoundCard _soundCard;
        private List<CDROM> _roms;
        private List<Keyboard> _keyboards;
        private List<Printer> _printers;
        private List<PointingDevice> _pointingDevices;
        private List<Monitor> _monitors;

        public SysteminformationViewModel()
        {
            infoController = new AbInfoController(AbDefault.AbstractApplication.Log);

            dispatcher = Dispatcher.CurrentDispatcher;

            // The thread starts last, after infoController and dispatcher are set. It is a
            // foreground thread, since IsBackground defaults to false, so it keeps the process
            // alive until it finishes.
            Thread t = new Thread(new ThreadStart(RequestSysteminformation));
            t.Start();
        }

        private void RequestSysteminformation()
        {
        }

        public List<DiskDrive> Drives
        {
            get
            {
                return _drives;
            }
            set
            {
                // SetProperty receives the field by reference, together with the name under which
                // the change is announced.
                base.SetProperty(ref _drives, value, "Drives");
            }
        }

        public List<DiskPartition> Partitions
        {
            get
            {
                return _partitions;
            }
            set
            {
                base.SetProperty(ref _partitions, value, "Partitions");
            }
        }

        public List<LogicalDisk> LogicalDisks
        {
            get
            {
                return _logicalDisks;
            }
            set
            {
                base.SetProperty(ref _logicalDisks, value, "LogicalDisks");
            }
        }

        /// <summary>
        /// A single object, unlike the list properties around it.
        /// </summary>
        public Motherboard Motherboard
        {
            get
            {
                return _motherboard;
            }
            set
            {
                base.SetProperty(ref _motherboard, value, "Motherboard");
            }
        }

        /// <summary>
        /// Only one battery can be held here, since this is a single object rather than a list.
        /// </summary>
        public Battery Battery
        {
            get
            {
                return _battery;
            }
            set
            {
                base.SetProperty(ref _battery, value, "Battery");
            }
        }

        public List<Memory> MemorySticks
        {
            get
            {
                return _memorySticks;
            }
            set
            {
                base.SetProperty(ref _memorySticks, value, "MemorySticks");
            }
        }

        public List<Processor> Processors
        {
            get
            {
                return _processors;
            }
            set
            {
                base.SetProperty(ref _processors, value, "Processors");
            }
        }

        public List<GraphicController> Graphics
        {
            get
            {
                return _graphics;
            }
            set
            {
                base.SetProperty(ref _graphics, value, "Graphics");
            }
        }

        /// <summary>
        /// A single sound card object, not a list.
        /// </summary>
        public SoundCard SoundCard
        {
            get
            {
                return _soundCard;
            }
            set
            {
                base.SetProperty(ref _soundCard, value, "SoundCard");
            }
        }

        /// <summary>
        /// Lists optical drives as CDROM models.
        /// </summary>
        public List<CDROM> Roms
        {
            get
            {
                return _roms;
            }
            set
            {
                base.SetProperty(ref _roms, value, "Roms");
            }
        }

        public List<Keyboard> Keyboards
        {
            get
            {
                return _keyboards;
            }
            set
            {
                base.SetProperty(ref _keyboards, value, "Keyboards");
            }
        }

        public List<Printer> Printers
        {
            get
            {
                return _printers;
            }
            set
            {
                base.SetProperty(ref _printers, value, "Printers");
            }
        }

        public List<PointingDevice> PointingDevices
        {
            get
            {
                return _pointingDevices;
            }
            set
            {
                base.SetProperty(ref _pointingDevices, value, "PointingDevices");
            }
        }

        /// <summary>
        /// Typed through the alias, so this list holds TelriTec peripheral monitors.
        /// </summary>
        public List<Monitor> Monitors
        {
            get
            {
                return _monitors;
            }
            set
            {
                base.SetProperty(ref _monitors, value, "Monitors");
            }
        }
    }
}
