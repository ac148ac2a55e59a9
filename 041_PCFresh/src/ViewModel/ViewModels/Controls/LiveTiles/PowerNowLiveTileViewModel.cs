/*
 * Mirrors the shared PowerNowViewModel state as a tile count: 1 while its configuration is active,
 * else 0. Accepting runs its PowerNow command and reads the count again.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using TelriTec;
using System;
using System.Text;

namespace PCFresh.ViewModel.ViewModels.Controls.LiveTiles
{
    public class PowerNowLiveTileViewModel : BaseViewModel, ILiveTile
    {
        private int _count;
        public PowerNowViewModel PnViewModel { get; set; }

        public PowerNowLiveTileViewModel()
        {
            // The shared Instance is used, so this tile sees the same configuration as every other
            // user of PowerNowViewModel.
            PnViewModel = PowerNowViewModel.Instance;
            if (PnViewModel.Configuration.IsActive)
            {
                Count = 1;
            }
            else
            {
                Count = 0;
            }
            AcceptRecommendationsCommand = new RelayCommand(this.acceptRecommendations);
        }

        public int Count
        {
            get { return _count; }
            set { _count = value;
                this.InvokePropertyChanged("Count");
            }
        }

        public void doAction()
        {
        }

        public RelayCommand AcceptRecommendationsCommand { get; set; }

        public void acceptRecommendations(object parameter)
        {
            // Runs the PowerNow command with false as its argument. Count is then computed again
            // from IsActive as it stands after the command, using the same converter type the
            // views use.
            PnViewModel.ExecutePowerNowCommand.Execute(false);
            PCFresh.ViewModel.Converter.PowerNowBoolToIntConverter converter = new PCFresh.ViewModel.Converter.PowerNowBoolToIntConverter();
            Count = (int) converter.Convert(PnViewModel.Configuration.IsActive, typeof(int), null, System.Globalization.CultureInfo.CurrentCulture);
        }

        public void updateRecommendations()
        {
        }
    }
}
