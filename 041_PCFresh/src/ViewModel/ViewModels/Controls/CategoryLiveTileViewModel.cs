/*
 * Wraps one category for display. The constructor maps a CategoryType to a new live tile view
 * model of the matching kind and exposes it next to an improvement hint flag and text. Each
 * property setter assigns the field and then raises a change notification under the property's
 * name. The second class is the ILiveTile used for the mini tools category. Its count starts at
 * zero and its command is wired to its own accept handler.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using PCFresh.Model.Enums;
using PCFresh.ViewModel.ViewModels.Controls.LiveTiles;
using RecommendationProvider.Model;
using System;
using System.Windows;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels.Controls
{
    public class CategoryLiveTileViewModel : BaseViewModel
    {
        private CategoryType _type;
        private bool _showImprovementHint;
        private string _improvementText;
        private ILiveTile _liveTile;

        public CategoryLiveTileViewModel(CategoryType type)
        {
            // LiveTile is set to null first, so a category type with no case below leaves the tile
            // null, and the LiveTile notification is still raised.
            this.LiveTile = null;
            this.Type = type;
            // Each case builds a fresh tile object, so two wrappers for the same category never
            // share tile state.
            switch (type)
            {
                case CategoryType.Autorun:
                    this.LiveTile = new AutostartLiveTileViewModel();
                    break;
                case CategoryType.Performance:
                    this.LiveTile = new PerformanceLiveTileViewModel();
                    break;
                case CategoryType.PowerNow:
                    this.LiveTile = new PowerNowLiveTileViewModel();
                    break;
                case CategoryType.Service:
                    this.LiveTile = new ServiceLiveTileViewModel();
                    break;
                case CategoryType.Minitools:
                    this.LiveTile = new MiniToolsLiveTile();
                    break;
                case CategoryType.Adjustment:
                    this.LiveTile = new AdjustmentLiveTileViewModel();
                    break;
                case CategoryType.SystemInformation:
                    this.LiveTile = new SysteminformationLiveTileViewModel();
                    break;
            }
        }

        public CategoryType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // Setters here notify unconditionally, so assigning the value a property already
                // holds still raises PropertyChanged.
                this._type = value;
                InvokePropertyChanged("Type");
            }
        }

        public bool ShowImprovementHint
        {
            get
            {
                return _showImprovementHint;
            }
            set
            {
                this._showImprovementHint = value;
                InvokePropertyChanged("ShowImprovementHint");
            }
        }

        public string ImprovementText
        {
            get
            {
                return _improvementText;
            }
            set
            {
                this._improvementText = value;
                InvokePropertyChanged("ImprovementText");
            }
        }

        public ILiveTile LiveTile
        {
            get
            {
                return _liveTile;
            }
            set
            {
                this._liveTile = value;
                InvokePropertyChanged("LiveTile");
            }
        }
    }

    public class MiniToolsLiveTile : ILiveTile
    {
        /// <summary>
        /// Count is fixed at zero here and nothing in this class changes it later.
        /// </summary>
        public MiniToolsLiveTile()
        {
            this.Count = 0;
            // The command is created in the constructor so that it is non-null as soon as the tile
            // is bound.
            AcceptRecommendationsCommand = new RelayCommand(acceptRecommendations);
        }

        public int Count { get; set; }

        public RelayCommand AcceptRecommendationsCommand { get; set; }

        public void acceptRecommendations(object parameter)
        {
        }

        public void switchPage(Object parameter)
        {
        }

        public void updateRecommendations()
        {
        }
    }
}
