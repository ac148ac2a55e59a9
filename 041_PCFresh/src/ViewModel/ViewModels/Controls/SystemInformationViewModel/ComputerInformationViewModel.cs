/*
 * Loads computer-wide software details for a view: system, BIOS, operating system, virtual memory,
 * and the installed codecs split into audio and video lists. The constructor starts a thread that
 * fetches each part from AbInfoController and assigns the single objects through SetProperty.
 * Codecs are added to the two collections through the dispatcher captured on the constructing
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using AbCommons.ViewModels;
using TelriTec;
using TelriTec.Models.Software;
using AbDefault;
using System.Windows.Threading;
using System.Threading;

namespace PCFresh.ViewModel.ViewModels.Controls.SystemInformationViewModel
{
    public class ComputerInformationViewModel : BaseViewModel
    {
        private AbInfoController infoController;
        private Dispatcher dispatcher;
        private ComputerSystem _computerSystem;
        private Bios _bios;
        private OpSystem _os;
        private VirtualMemory _virtualMemory;
        private ObservableCollection<Codec> _audioCodecs;
        private ObservableCollection<Codec> _videoCodecs;

        /// <summary>
        /// The codec collections exist before the thread starts, so bindings get empty lists at
        /// first rather than null.
        /// </summary>
        public ComputerInformationViewModel()
        {
            infoController = new AbInfoController(AbstractApplication.Log);
            VideoCodecs = new ObservableCollection<Codec>();
            AudioCodecs = new ObservableCollection<Codec>();
            // Captured here, on the constructing thread, so that codec adds can later go back to
            // that thread from the worker.
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(RequestSysteminformation);
            thread.Start();
        }

        /// <summary>
        /// The four single values are fetched one after the other before any codec is read, so the
        /// codec lists fill only after the other parts are set.
        /// </summary>
        private void RequestSysteminformation()
        {
            ComputerSystem = infoController.getSystemInformation();
            Bios = infoController.getBios();
            Os = infoController.getOperatingSystem();
            VirtualMemory = infoController.getVirtualMemory();

            foreach (Codec cs in infoController.getCodecs())
            {
                // Equals compares exactly and case-sensitively; codecs in any other group, or with
                // different casing, are left out of both lists.
                if (cs.CodecGroup.Equals("Audio"))
                {
                    // BeginInvoke queues the add on the dispatcher thread without waiting. Each
                    // lambda captures its own loop variable, so every queued add inserts the right
                    // codec, in list order.
                    dispatcher.BeginInvoke(new Action(() => { AudioCodecs.Add(cs); }));
                }
                else if (cs.CodecGroup.Equals("Video"))
                {
                    dispatcher.BeginInvoke(new Action(() => { VideoCodecs.Add(cs); }));
                }
            }
        }

        public ComputerSystem ComputerSystem
        {
            get { return _computerSystem; }
            set
            {
                SetProperty(ref _computerSystem, value);
            }
        }

        public Bios Bios
        {
            get { return _bios; }
            set
            {
                SetProperty(ref _bios, value);
            }
        }


        public OpSystem Os
        {
            get { return _os; }
            set
            {
                SetProperty(ref _os, value);
            }
        }

        public VirtualMemory VirtualMemory
        {
            get { return _virtualMemory; }
            set
            {
                SetProperty(ref _virtualMemory, value);
            }
        }


        public ObservableCollection<Codec> AudioCodecs
        {
            get { return _audioCodecs; }
            set
            {
                SetProperty(ref _audioCodecs, value);
            }
        }
        public ObservableCollection<Codec> VideoCodecs
        {
            get { return _videoCodecs; }
            set
            {
                SetProperty(ref _videoCodecs, value);
            }
        }


    }
}
