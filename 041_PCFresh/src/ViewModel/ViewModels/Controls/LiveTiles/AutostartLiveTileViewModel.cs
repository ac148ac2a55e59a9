using AbCommons.Commands;
using AbCommons.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using AbDefault;
using AbLanguage;
using VelneRa;
using VelneRa.Interfaces;
using RecommendationProvider;
using RecommendationProvider.Model;
using System.Threading;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    /// <summary>
    /// Tile for the autostart area; Count is the number of recommendations not marked Ignore,
    /// loaded on a background thread at construction.
    /// </summary>
    public class AutostartLiveTileViewModel : BaseViewModel, ILiveTile
    {
        /// <summary>
        /// a Reference to the Controller
        /// </summary>
        private RecommendationController recommendationController;
        private VelneRaController controller;
        private int _count;
        private List<IAutostartEntry> _autostarts;
        private List<Recommendation> _recommendations;

        public AutostartLiveTileViewModel() : base()
        {
            controller = new VelneRaController();
            recommendationController = new RecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);

            // Loading runs off the UI thread so the constructor returns at once; until it
            // finishes, Count is 0 and Autostarts and Recommendations are null.
            Thread autostartDataLoadingThread = new Thread(getAutostartInformation);
            autostartDataLoadingThread.Start();

            AcceptRecommendationsCommand = new RelayCommand(acceptRecommendations);
        }

        /// <summary>
        /// Thread entry point; any exception thrown here is not caught by the constructor.
        /// </summary>
        private void getAutostartInformation()
        {
            updateRecommendations();
        }

        /// <summary>
        /// Holds the number of actual recommendations to be executed
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                InvokePropertyChanged("Count");
            }
        }

        /// <summary>
        /// Holds the list of autostart entries
        /// </summary>
        public List<IAutostartEntry> Autostarts
        {
            get
            {
                return _autostarts;
            }
            set
            {
                _autostarts = value;
                InvokePropertyChanged("Autostarts");
            }
        }

        /// <summary>
        /// Holds a list of recommendations on autostart entries
        /// </summary>
        public List<Recommendation> Recommendations
        {
            get
            {
                return _recommendations;
            }
            set
            {
                _recommendations = value;
                InvokePropertyChanged("Recommendations");
            }
        }

        /// <summary>
        /// Holds the command to accept all given recommendations
        /// and to click the button/livetile again.
        /// </summary>
        public RelayCommand AcceptRecommendationsCommand { get; set; }

        /// <summary>
        /// updates the list of Autostart recommendations
        /// </summary>
        public void updateRecommendations()
        {
            // This local controller shadows the field of the same name, so "this.controller" below
            // is the startup controller and the bare name is this new recommendation controller.
            RecommendationController controller = new RecommendationController(AbstractApplication.AppInformation, AbstractApplication.Log);

            // Property setters raise PropertyChanged from the loading thread, not the UI thread.
            Autostarts = this.controller.GetAutostartEntries(false).Items;
            Recommendations = controller.getAutostartRecommendations(Autostarts);

            // Only entries with Ignore false count toward the tile; an empty recommendation list
            // gives 0.
            var recommendations = Recommendations.Where(r => r.Ignore == false);
            Count = recommendations.Count();
        }

        public void acceptRecommendations(object parameter)
        {
            // not used yet.
        }
    }
}
