using AbCommons.Commands;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// all required commands for live tile
    /// </summary>
    public interface ILiveTile
    {

        /// <summary>
        /// The command and the acceptRecommendations handler are separate members; implementers
        /// connect them.
        /// </summary>
        RelayCommand AcceptRecommendationsCommand { get; set; }

        void acceptRecommendations(object parameter);

        int Count { get; set; }

        void updateRecommendations();
    }
}
