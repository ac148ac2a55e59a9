using AbCommons.Models;
using AbCommons.ViewModels;
using KKCore.Model;

namespace KKCore.ViewModel
{
    /// <summary>
    /// Base of a program's main view model: what the program says of itself and the state machine it runs on.
    /// </summary>
    public class BaseMainViewModel : BaseViewModel
    {
        public AppInformation AppInformation { get; set; }

        public FiniteStateMachine FiniteStateMaschiene { get; } = new FiniteStateMachine();
    }
}
