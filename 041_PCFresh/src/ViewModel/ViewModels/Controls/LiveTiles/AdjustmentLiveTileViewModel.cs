/*
 * Holds the data for the adjustment live tile. Count starts at zero, and nothing here raises
 * change notifications, so bound views see no updates.
 */
using AbCommons.Commands;
using System;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    public class AdjustmentLiveTileViewModel : ILiveTile
    {

        public AdjustmentLiveTileViewModel()
        {
            Count = 0;
        }

        /// <summary>
        /// The constructor leaves this unassigned, so it stays null until a caller sets it.
        /// </summary>
        public RelayCommand AcceptRecommendationsCommand { get; set; }

        public int Count { get; set; }

        public void acceptRecommendations(object parameter)
        {
        }

        public void updateRecommendations()
        {
            throw new NotImplementedException();
        }
    }
}
