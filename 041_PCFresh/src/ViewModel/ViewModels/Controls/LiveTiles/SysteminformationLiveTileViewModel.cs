/*
 * Fills a summary tile with the system model, the operating system caption and the first
 * processor's name. A thread started by the constructor reads these values and sets them through
 * SetProperty. The recommendation members are empty, and Count stays 0 because this class never
 * sets it.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using AbDefault;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    public class SysteminformationLiveTileViewModel : BaseViewModel, ILiveTile
    {
        private TelriTec.AbInfoController infoController;
        private Dispatcher dispatcher;
        private string _systemdescription;
        private string _cpuDescription;
        private string _memoryDescription;
        private string _hddInformation;
        private string _osInformation;
        private string _graphicInformation;

        public string SystemDescription
        {
            get
            {
                return _systemdescription;
            }
            set
            {
                SetProperty(ref _systemdescription, value);
            }
        }
        public string CpuDescription
        {
            get { return _cpuDescription; }
            set { SetProperty(ref _cpuDescription, value); }
        }
        public string OsInformation
        {
            get {return _osInformation; }
            set {SetProperty(ref _osInformation, value); }
        }
        public string MemoryDescription
        {
            get { return _memoryDescription; }
            set { SetProperty(ref _memoryDescription,value); }
        }

        public string HddInformation
        {
            get {return _hddInformation;}
            set { _hddInformation = value; }
        }

        public string GraphicInformation
        {
            get { return _graphicInformation; }
            set { SetProperty(ref _graphicInformation, value); }
        }

        /// <summary>
        /// Construction starts the query thread right away, so the text properties are null until
        /// RequestSystemInformation has set them.
        /// </summary>
        public SysteminformationLiveTileViewModel()
        {
            infoController = new TelriTec.AbInfoController(AbstractApplication.Log);
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(RequestSystemInformation);
            thread.Start();
        }

        /// <summary>
        /// Three separate info controller calls, made in order on the background thread; the later
        /// properties stay null until the earlier calls have returned.
        /// </summary>
        private void RequestSystemInformation()
        {
            SystemDescription = infoController.getSystemInformation().Model;
            OsInformation = infoController.getOperatingSystem().Caption;
            // Only the name of the processor at index 0 is shown, even on machines that report
            // more than one.
            CpuDescription = infoController.getProcessor()[0].Name;
        }

        /// <summary>
        /// Empty members required by ILiveTile; this tile has nothing to apply or rescan.
        /// </summary>
        public void acceptRecommendations(object parameter)
        {
        }

        public void updateRecommendations()
        {
        }

        public int Count { get; set; }


        public RelayCommand AcceptRecommendationsCommand { get; set; }
    }
}
