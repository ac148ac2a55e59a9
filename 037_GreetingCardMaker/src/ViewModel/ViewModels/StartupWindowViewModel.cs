namespace GreetingCardMaker.ViewModel.ViewModels
{
    /// <summary>
    /// The start screen's data context; its choices are handled by the StartupWindowView and the MainWindow.
    /// </summary>
    public class StartupWindowViewModel : AbCommons.ViewModels.BaseViewModel
    {
    }
}
