using AbCommons.ViewModels;
using AbDefault;

namespace VelroRix.ViewModel.ViewModels
{
    /// <summary>
    /// The error shown on the login view. It is set as a language key and shown as that key's text;
    /// null clears it.
    /// </summary>
    public class ErrorViewModel : BaseViewModel
    {
        private string _loginErrorMessage;

        public ErrorViewModel(AgentBaseViewModel agentBaseViewModel)
        {
        }

        public string LoginErrorMessage
        {
            get => _loginErrorMessage;
            set
            {
                _loginErrorMessage = value == null ? null : AbstractApplication.Language.GetTranslation("VelroRix", value);
                InvokePropertyChanged(nameof(LoginErrorMessage));
            }
        }
    }
}
