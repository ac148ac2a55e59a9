/*
 * Shows hardware details: motherboard, battery, memory modules, processors, graphics controllers
 * and sound card. The constructor starts a thread that calls one AbInfoController method per
 * property. Each result is assigned through SetProperty, so views see each value appear once its
 * call returns.
 */
using System;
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
    public class HardwareInformationViewModel : BaseViewModel
    {
        private AbInfoController infoController;
        private Dispatcher dispatcher;
        private Motherboard _motherboard;
        private Battery _battery;
        /// <summary>
        /// Lists hold one item per reported device, while Motherboard, Battery and SoundCard each
        /// hold a single object.
        /// </summary>
        private List<Memory> _memorySticks;

        private List<Processor> _processors;
        private List<GraphicController> _graphics;
        private SoundCard _soundCard;

        /// <summary>
        /// Construction returns at once; every property stays null until the worker reaches its
        /// call.
        /// </summary>
        public HardwareInformationViewModel()
        {
            infoController = new AbInfoController(AbstractApplication.Log);
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(RequestSysteminformation);
            thread.Start();
        }

        /// <summary>
        /// The six queries run one after another on the worker thread; an exception in one stops
        /// the ones after it, and their properties stay null.
        /// </summary>
        private void RequestSysteminformation()
        {
            Motherboard = infoController.getMainboard();
            Battery = infoController.getBattery();
            MemorySticks = infoController.getMemory();
            Processors = infoController.getProcessor();
            Graphics = infoController.getVideoController();
            SoundCard = infoController.getSoundDevice();
        }
        public Motherboard Motherboard
        {
            get { return _motherboard; }
            set { SetProperty(ref _motherboard, value); }
        }

        public Battery Battery
        {
            get { return _battery; }
            set { SetProperty(ref _battery, value); }
        }

        public List<Memory> MemorySticks
        {
            get { return _memorySticks; }
            set { SetProperty(ref _memorySticks, value); }
        }


        public List<Processor> Processors
        {
            get { return _processors; }
            set { SetProperty(ref _processors, value); }
        }

        public List<GraphicController> Graphics
        {
            get { return _graphics; }
            set { SetProperty(ref _graphics, value); }
        }


        public SoundCard SoundCard
        {
            get { return _soundCard; }
            set { SetProperty(ref _soundCard, value); }
        }


    }
}
